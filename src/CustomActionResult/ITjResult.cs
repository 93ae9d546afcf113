/*
 * Contract for a result envelope that pairs a status code, a message and a payload.
 */
namespace Calritra.Core.Domains.CustomActionResult
{
    public interface ITjResult
    {
        TjResultCodes ResultCode { get; set; }
        string ResultMessage { get; set; }
        object Result { get; set; }
    }
}
