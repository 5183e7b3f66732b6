namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// The sample types the AntibodyTiters plug-in reads its groups by, their values based
    /// on the ids the base gives these kinds of sample (AnalysisPlugInBase's BLANK, CONTROL and UNKNOWN, as the other
    /// plug-ins read them): the background wells are the blanks, the wells of the secondary antibody and substrate
    /// only a control, the diluted samples the unknowns (the plug-in's group table shows type 5, its fitted groups).
    /// </summary>
    public enum SampleGroupType
    {
        Background = 3,
        AbIISubstrate = 4,
        Concentration = 5
    }
}
