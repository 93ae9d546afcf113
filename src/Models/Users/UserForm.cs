/*
 * Acting user id and form name; PersonDepartment builds on it for person lookups.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class UserForm
    {
        public int CurrentUserID { get; set; }

        public string FormName { get; set; }
    }

}
