namespace AssayPlugIns.Analysis
{
    /// <summary>
    /// The group of a sample type the plug-ins' settings read (numbered from 1), as used by
    /// the AntibodyTiters plug-in, which takes its background and secondary antibody values from the
    /// first group of their types.
    /// </summary>
    public static class TransformationSetForSettings
    {
        public const int ONE_BASED_RESULT_1_TRANS_1_SET = 1;
    }
}
