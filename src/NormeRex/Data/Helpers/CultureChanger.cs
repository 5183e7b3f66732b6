/*
 * Switches the current thread's culture and UI culture to a given culture, or to the invariant
 * culture when none is given, and puts the previous pair back on Dispose, for use in a using
 * block.
 */
using System;
using System.Globalization;
using System.Threading;

namespace NormeRex.Data.Helpers
{
    public class CultureChanger : IDisposable
    {
        private readonly CultureInfo _currentCulture;
        private readonly CultureInfo _currentUICulture;

        public CultureChanger(CultureInfo newCulture)
        {
            if (newCulture == null)
                newCulture = CultureInfo.InvariantCulture;

            // Captured before the switch so that Dispose can restore them.
            _currentCulture = CultureInfo.CurrentCulture;
            _currentUICulture = CultureInfo.CurrentUICulture;

            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = newCulture;
        }

        public CultureChanger() : this(null)
        {
        }

        ~CultureChanger()
        {
            Dispose();
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _currentCulture;
            Thread.CurrentThread.CurrentUICulture = _currentUICulture;
        }
    }
}
