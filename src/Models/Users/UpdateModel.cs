/*
 * Same fields as RegisterModel but without [Required], so any of them may be absent.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class UpdateModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
