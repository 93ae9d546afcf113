/*
 * Label and value pair that Dapper fills from result columns by name.
 */
namespace Calritra.Core.Domains.Models.Controls
{
    public class DropDown
    {
        public string Label { get; set; }
        public long Value { get; set; }
    }
}
