/*
 * User summary holding the PIId and UseId ids, name, family name, mobile and user-group name.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class UserInfo
    {
        public int PIId { get; set; }
        public int UseId { get; set; }
        public string Name { get; set; }
        public string Family { get; set; }
        public string Mobile { get; set; }
        public string UserGroupName { get; set; }
    }
}
