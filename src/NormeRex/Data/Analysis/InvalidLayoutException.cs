using System;

namespace NormeRex.Data.Analysis
{
    /// <summary>
    /// The layout's sample groups are not numbered contiguously, so the measurements do not cover it.
    /// </summary>
    [Serializable]
    public class InvalidLayoutException : Exception
    {
    }
}
