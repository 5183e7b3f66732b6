/*
 * Immutable outcome of checking one custom import method against the files being imported. The
 * private constructor is reached only through three factories: Success carries the method's name,
 * reference and rack flag, Failure carries nothing, and FromException keeps a measurement mismatch
 * so a caller can rethrow it when nothing matches.
 */
using NormeRex.Data.Import;
using NormeRex.ImportMethods.Custom;

namespace App.Import
{
    internal class CompatibilityResult
    {
        private readonly bool isCompatible;
        private readonly ICustomImportMethodRef method;
        private readonly bool isRack;
        private readonly string name;
        private readonly MeasurementsIncompatibleException exception;

        private CompatibilityResult(bool isCompatible, ICustomImportMethodRef method = null, string name = null, bool isRack = false, MeasurementsIncompatibleException exception = null)
        {
            this.method = method;
            this.name = name;
            this.isRack = isRack;
            this.isCompatible = isCompatible;
            this.exception = exception;
        }

        public bool IsCompatible => isCompatible;
        public ICustomImportMethodRef Method => method;
        public bool IsRack => isRack;
        public string Name => name;
        public MeasurementsIncompatibleException Exception => exception;

        public static CompatibilityResult Success(string name, ICustomImportMethodRef method, bool isRack)
          => new CompatibilityResult(true, method, name, isRack);

        public static CompatibilityResult Failure()
          => new CompatibilityResult(false);

        /// <summary>
        /// IsCompatible stays false here, so this result is never counted as a match; only the
        /// exception is kept.
        /// </summary>
        public static CompatibilityResult FromException(MeasurementsIncompatibleException exception)
          => new CompatibilityResult(false, exception: exception);
    }
}
