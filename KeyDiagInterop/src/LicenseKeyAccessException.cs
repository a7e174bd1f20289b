/*
 * Defines the exception raised when a license key cannot be read.
 */
using System;

namespace Oblafen.Licensing.KeyDiag.KeyDiagInterop
{
    public class LicenseKeyAccessException : Exception
    {

        /// <summary>
        /// Keeps the underlying failure as InnerException for diagnosis.
        /// </summary>
        public LicenseKeyAccessException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public LicenseKeyAccessException(string message)
            : base(message)
        {
        }

    }

}
