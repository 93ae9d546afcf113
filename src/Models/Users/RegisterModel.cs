/*
 * Registration request; [Required] rejects any of the four fields when null or empty, because
 * empty strings are not allowed by default.
 */
using System.ComponentModel.DataAnnotations;

namespace Calritra.Core.Domains.Models.Users
{
    public class RegisterModel
    {
        [Required]
        public string FirstName { get; set; }

        [Required]
        public string LastName { get; set; }

        [Required]
        public string Username { get; set; }

        [Required]
        public string Password { get; set; }
    }
}
