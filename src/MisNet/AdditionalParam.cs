using System.Runtime.InteropServices;

namespace MisNet {
    /// <summary>
    /// A named value that an import plug-in offers besides the readings (for example the file name or
    /// the plate bar code): a unique short name, a long name for display, and the value.
    /// </summary>
    [ComVisible(false)]
    public class AdditionalParam {
        public AdditionalParam(string shortName, string longName, string value) {
            ShortName = shortName;
            LongName = longName;
            Value = value;
        }

        public string ShortName { get; }

        public string LongName { get; }

        public string Value { get; }
    }
}
