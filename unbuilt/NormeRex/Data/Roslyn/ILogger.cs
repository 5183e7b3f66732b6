/*
 * Script logging levels; both enums give Error, Summary and Detailed the values 1, 2, 3, and
 * MinimumLogLevel adds None=0.
 */
namespace NormeRex.Data.Roslyn {
    public enum LogLevel {
        Error = 1,
        Summary = 2,
        Detailed = 3
    }
    public enum MinimumLogLevel {
        None = 0,
        Error,
        Summary,
        Detailed
    }
    public interface ILogger {
        void Write(string message, LogLevel level);
        void SetMinimumLevel(MinimumLogLevel level);
    }
}
