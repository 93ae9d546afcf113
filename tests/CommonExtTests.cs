/*
 * Checks the string extensions of Calritra.Core.Domains against fixed expected values: Persian
 * number words, SQL literal text for strings and nullable longs, and the mapping from procedure
 * result text to TjResultCodes.
 */
using Calritra.Core.Domains;
using Calritra.Core.Domains.CustomActionResult;
using Xunit;

namespace Calritra.Tests
{
    public class CommonExtTests
    {
        [Fact]
        public void NumberToStringWritesPersianWords()
        {
            Assert.Equal("یک هزار و دویست و پنجاه", "1250".NumberToString());
            // 3000000000 is above int.MaxValue (2147483647), so this case needs a 64-bit
            // conversion.
            Assert.Equal("سه میلیارد", "3000000000".NumberToString());
        }

        [Fact]
        public void NullIfEmptyAndNullIfNullRenderSqlLiterals()
        {
            Assert.Equal("null", "".NullIfEmpty());
            Assert.Equal("'abc'", "abc".NullIfEmpty());
            // Null gives two quotes while an empty string gives bare null; the embedded quote
            // below is doubled.
            Assert.Equal("''", ((string)null).NullIfEmpty());
            Assert.Equal("'O''Brien'", "O'Brien".NullIfEmpty());
            Assert.Equal("null", ((long?)null).NullIfNull());
            Assert.Equal("42", ((long?)42).NullIfNull());
        }

        [Fact]
        public void ToTjResultMapsTheProcedureText()
        {
            Assert.Equal(TjResultCodes.Ok, "Ok".ToTjResult());
            Assert.Equal(TjResultCodes.Error, "Error".ToTjResult());
            Assert.Equal(TjResultCodes.Warning, "Warning".ToTjResult());
            Assert.Equal(TjResultCodes.Info, "Info".ToTjResult());
            // The text must match exactly: a lowercase name, unknown text and null all map to
            // Error.
            Assert.Equal(TjResultCodes.Error, "ok".ToTjResult());
            Assert.Equal(TjResultCodes.Error, "Done".ToTjResult());
            Assert.Equal(TjResultCodes.Error, ((string)null).ToTjResult());
        }
    }
}
