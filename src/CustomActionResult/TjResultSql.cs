/*
 * Result shape with a code, a message and an optional numeric value in place of TjResult's untyped
 * payload.
 */
namespace Calritra.Core.Domains.CustomActionResult
{
    public class TjResultSql
    {
        public string Message { get; set; }
        public TjResultCodes Result { get; set; }
        public long? ResultValue { get; set; }
    }
}
