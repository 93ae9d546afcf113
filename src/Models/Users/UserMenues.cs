/*
 * One menu entry with label, key, icon and route strings. ParentId is nullable, so an entry may
 * carry no parent id.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class UserMenues
    {
        public long Id { get; set; }
        public string Label { get; set; }
        public string Key { get; set; }
        public string Icon { get; set; }
        public long? ParentId { get; set; }
        public string RouterLink { get; set; }
        public string QueryParams { get; set; }
    }

}
