namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Detection technology; its name is the fallback matrix name when no header text is found.
    /// </summary>
    internal enum DetectionTechnology
    {
        /// <summary>
        /// Absorbance
        /// </summary>
        ABS,

        /// <summary>
        /// Luminescence
        /// </summary>
        LUM,

        /// <summary>
        /// Time-Resolved Fluorescence
        /// </summary>
        TRF,

        /// <summary>
        /// Fluorescence Intensity
        /// </summary>
        FI,

        /// <summary>
        /// Fluorescence Polarization
        /// </summary>
        FP,

        /// <summary>
        /// Alpha screen/technology
        /// </summary>
        ALPHA
    }
}
