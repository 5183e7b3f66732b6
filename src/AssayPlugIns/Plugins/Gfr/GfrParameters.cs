using System;

namespace AssayPlugIns.Plugins.Gfr
{
    /// <summary>
    /// The GFR analysis' entered values, as the plug-in reads them from the protocol's parameters: the patient, the
    /// injected dose and the standard's dilution.
    /// </summary>
    internal class GfrParameters
    {
        public double Height { get; set; }                     // cm
        public double Weight { get; set; }                     // kg
        public double Age { get; set; }                        // years
        public double SyringePlusInjection { get; set; }       // g
        public double EmptySyringeAfterInjection { get; set; } // g
        public TimeSpan TimeInjection { get; set; }            // time of day of the injection
        public double VolumePlasma { get; set; }               // ml
        public double SyringePlusStandardAliquot { get; set; } // g
        public double EmptySyringe { get; set; }               // g
        public double VolumeDilution { get; set; }             // ml
        public double VolumeStandardSample { get; set; }       // ml
    }
}
