/*
 * Status codes carried by result envelopes, with fixed explicit numeric values.
 */
namespace Calritra.Core.Domains.CustomActionResult
{
    public enum TjResultCodes
    {
        Ok = 200,
        Error = 400,
        Warning = 401,
        Info = 402
    }
}
