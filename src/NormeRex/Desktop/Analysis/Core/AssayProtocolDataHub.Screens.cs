namespace NormeRex.Desktop.Analysis.Core
{
    /// <summary>
    /// What the section editors of the screens ask the data hub.
    /// </summary>
    public sealed partial class AssayProtocolDataHub
    {
        /// <summary>
        /// Whether a parameter's MTA path selects one node of the MTA configuration; null when the parameter has no path.
        /// </summary>
        public bool? ValidateMTAXPath(string mtaXPath)
        {
            NodeReference reference = this.EvaluateMtaXPath(mtaXPath);
            if (!reference.IsXPath)
            {
                return null;
            }

            return reference.Node != null;
        }
    }
}
