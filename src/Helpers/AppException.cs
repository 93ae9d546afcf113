/*
 * Application exception; the params overload formats with the current culture, so "{0} missing"
 * with "Name" gives "Name missing".
 */
using System;

namespace Calritra.Core.Domains.Helpers
{
    public class AppException : Exception
    {
        public AppException() : base() { }

        public AppException(string message) : base(message) { }

        public AppException(string message, params object[] args)
            : base(String.Format(System.Globalization.CultureInfo.CurrentCulture, message, args))
        {
        }
    }
}
