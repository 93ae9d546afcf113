/*
 * User view with id, names and username; unlike RegisterModel it holds no password.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class UserModel
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
    }
}
