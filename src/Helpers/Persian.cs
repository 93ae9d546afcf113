using System.Globalization;
using Humanizer;

namespace Calritra.Core.Domains.Helpers
{
    /// <summary>
    /// Persian text helpers.
    /// </summary>
    public static class Persian
    {
        /// <summary>
        /// Reads the text as a whole number and writes it out in Persian words, e.g. "1250" gives
        /// the words for one thousand two hundred and fifty.
        /// </summary>
        public static string GetNumberToPersianString(string number)
        {
            return long.Parse(number, CultureInfo.InvariantCulture).ToWords(new CultureInfo("fa"));
        }
    }
}
