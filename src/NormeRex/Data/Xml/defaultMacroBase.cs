namespace NormeRex.Data.Xml
{
    /// <summary>
    /// The default macro base: the transform classes macros are built on.
    /// </summary>
    public static class defaultMacroBase
    {
        /// <summary>
        /// The transform classes.
        /// </summary>
        public static class classes
        {
            /// <summary>
            /// The X regression transform class: the standard curve fit.
            /// </summary>
            public const ClassName XRegression = ClassName.StandardCurveFit;
        }
    }
}
