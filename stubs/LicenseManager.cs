// STAND-IN for the product's licensing runtime (a separate product component, not part of this repository).
// It is compiled into C1.Blazor only so that the controls' licence checks have something to call.
// No runtime licence can ever be found here: Validate() always reports the use as unlicensed
// (a one-time notice on the console) and returns. Nothing accepts a key; no setting or flag licenses it.
using System;
using System.Threading;

namespace C1.Blazor.Core
{
    /// <summary>
    /// Stand-in for the product's licensing runtime: always reports the use as unlicensed.
    /// </summary>
    public static class LicenseManager
    {
        private static int _noticeShown;

        /// <summary>
        /// Checks for a runtime licence. None can be found: writes a one-time unlicensed notice to the console and returns.
        /// </summary>
        public static void Validate()
        {
            if (Interlocked.Exchange(ref _noticeShown, 1) == 0)
            {
                Console.WriteLine("C1 Blazor controls: no runtime licence found; running unlicensed (licensing stand-in).");
            }
        }
    }
}
