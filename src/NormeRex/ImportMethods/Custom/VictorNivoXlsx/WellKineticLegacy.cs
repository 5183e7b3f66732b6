namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class WellKineticLegacy.
    /// </summary>
    internal class WellKineticLegacy
    {
    }
}
