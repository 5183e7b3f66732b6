using System;
using System.Globalization;
using Syncfusion.Calculate;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Disposable class which changes the culture of the calculation engine. It revert it to the original culture
    /// when disposed.
    /// </summary>
    internal class CalcEngineCultureChanger : IDisposable
    {
        /// <summary>
        /// The separators are static on CalcEngine, so this swap affects every engine in the
        /// process until Dispose runs. Only the first character of each culture string is used.
        /// </summary>
        public CalcEngineCultureChanger(CultureInfo cultureInfo)
        {
            PreviousArgumentSeparator = CalcEngine.ParseArgumentSeparator;
            PreviousDecimalSeparator = CalcEngine.ParseDecimalSeparator;
            // The culture's list separator becomes the argument separator. With the invariant
            // culture that is ',', so "any(a,b)" splits into two arguments.
            CalcEngine.ParseArgumentSeparator = cultureInfo.TextInfo.ListSeparator[0];
            CalcEngine.ParseDecimalSeparator = cultureInfo.NumberFormat.NumberDecimalSeparator[0];
        }

        private char PreviousArgumentSeparator { get; }

        private char PreviousDecimalSeparator { get; }

        public void Dispose()
        {
            CalcEngine.ParseArgumentSeparator = PreviousArgumentSeparator;
            CalcEngine.ParseDecimalSeparator = PreviousDecimalSeparator;
        }
    }
}
