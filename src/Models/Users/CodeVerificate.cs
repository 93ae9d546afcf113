/*
 * Mobile and code pair; PassVerificate inherits both and adds a person id and a password.
 */
namespace Calritra.Core.Domains.Models.Users
{
    public class CodeVerificate
    {
        public string Mobile { get; set; }
        public string Code { get; set; }
    }

    public class PassVerificate : CodeVerificate
    {
        public long PiId { get; set; }
        public string Password { get; set; }
    }
}
