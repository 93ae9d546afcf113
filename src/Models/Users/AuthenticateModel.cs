/*
 * Login request; validation rejects it when PInfoId or Password is null or empty.
 */
using System.ComponentModel.DataAnnotations;

namespace Calritra.Core.Domains.Models.Users
{
    public class AuthenticateModel
    {
        [Required]
        public string PInfoId { get; set; }

        [Required]
        public string Password { get; set; }
    }
}
