using System;

namespace NormeRex.Data.Roslyn {
    public interface IScriptErrorReporting {
        //Provide a catch all exception wrapper that can be called from any event.
        void LogError(Exception e);
        /// <summary>
        /// Error holds the text of errors recorded through LogError.
        /// </summary>
        ILoggers Log { get; }
        string Error { get; }
    }
}
