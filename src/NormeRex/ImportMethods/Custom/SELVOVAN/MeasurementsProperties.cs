/*
 * Holds the channel, cycle and interval counts from the file header and maps them to a data layout
 * for a fixed 12 by 8 plate of 96 wells.
 */
namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal class MeasurementsProperties
    {
        private const int StandardWidth = 12;
        private const int StandardHeight = 8;

        public bool IsValid { get; }

        public int Channels { get; }

        public int Cycles { get; }

        public int Intervals { get; }

        public int Width => StandardWidth;

        public int Height => StandardHeight;

        /// <summary>
        /// All counts are zero and IsValid is false; GetStructure would still report Endpoint, so
        /// callers check IsValid first.
        /// </summary>
        public static MeasurementsProperties Invalid => new MeasurementsProperties(false, 0, 0, 0);

        public MeasurementsProperties(int channels, int cycles, int intervals)
            : this(true, channels, cycles, intervals)
        { }

        private MeasurementsProperties(bool isValid, int channels, int cycles, int intervals)
        {
            IsValid = isValid;
            Channels = channels;
            Cycles = cycles;
            Intervals = intervals;
        }

        /// <summary>
        /// Arms are tried in order. Examples: 2 channels with 1 cycle give DualEndpoint, 4 channels
        /// with 1 cycle give Kinetics, 1 channel with 10 cycles gives Kinetics, and 2 channels with
        /// 10 cycles give None.
        /// </summary>
        public KnownStructure GetStructure()
            => Channels switch
            {
                2 when Intervals < 2 && Cycles < 2 => KnownStructure.DualEndpoint,
                > 2 when Intervals < 2 && Cycles < 2 => KnownStructure.Kinetics,
                < 2 when Intervals < 2 && Cycles < 2 => KnownStructure.Endpoint,
                < 2 when Intervals < 2 || Cycles < 2 => KnownStructure.Kinetics,
                _ => KnownStructure.None
            };

        public int GetNumWells() => Width * Height;
    }
}
