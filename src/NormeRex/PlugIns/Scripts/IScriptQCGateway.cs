using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the operations for a scripts QCGateway.
    /// </summary>
    public interface IScriptQCGateway
    {
        /// <summary>
        /// Checks whether or not QC settings already exist.
        /// </summary>
        /// <returns>true if qc setttings exist.</returns>
        bool Exists();

        /// <summary>
        /// Gets QC settings. Plugs should check <see cref="Exists()"></see> first.
        /// </summary>
        /// <returns>Current QC settings.</returns>
        Data.Xml.QualityControl Get();

        /// <summary>
        /// Sets the qc settings for this result. This action is final and cannot be reverted.
        /// </summary>
        /// <param name="qualityControl">The settings to apply.</param>
        /// <param name="includeToReport">If true this adds the settings as a <see cref="NormeRex.Data.Xml.ReportSection">ReportSection</see>  to your report. If isEvaluated is false, your user will have to instruct Transforms to regenerate. This option has no effect is isEvaluated is false .</param>
        void Set(Data.Xml.QualityControl qualityControl, bool includeToReport = false);

        /// <summary>
        /// Removes the QC Settings. 
        /// </summary>
        /// <remarks>
        /// QC settings are always removed after the assay is saved at MAD shutdown.
        /// </remarks>
        void Remove();
    }
}
