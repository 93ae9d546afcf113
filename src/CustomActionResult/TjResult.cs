/*
 * Plain mutable implementation of ITjResult in which every property is an auto-property with no
 * validation.
 */
namespace Calritra.Core.Domains.CustomActionResult
{
    public class TjResult: ITjResult
    {
        public TjResultCodes ResultCode { get; set; }
        public string ResultMessage { get; set; }
        public object Result { get; set; }
    }
}
