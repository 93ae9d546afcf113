/*
 * Settings passed to each repository; DapperRepo builds connections from ConnectionString and C.
 */
namespace Calritra.Core.Domains.Helpers
{
    public class AppSettings
    {
        public string Secret { get; set; }
        public string ConnectionString { get; set; }
        public string C { get; set; }
    }
}
