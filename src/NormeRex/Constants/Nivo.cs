namespace NormeRex.Constants
{
    /// <summary>
    /// This class defines constants which are related to the nivo URL structure
    /// </summary>
    public static class Nivo
    {
        /// <summary>The default NIVO target URL - empty</summary>
        public const string DefaultNivoUrlMain = "";
    }
}
