/*
 * Forwards data-acquisition events to four actions supplied by the owner: the multiple-container
 * mode, new container data, a calculation request and a results reset. The object keeps no state
 * besides these actions. Each action may be null, and then the matching method does nothing.
 */
using System;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Analysis.Daq;

namespace NormeRex.Desktop.Analysis.Models
{
    /// <summary>
    /// Handles input from daq method environment that it wants to be connected to the AssayProtocolDataHub
    /// </summary>
    public class DaqMethodEnvironmentCallback
    {
        private readonly Action<IRawDataProvider, bool> isInMultipleContainerModeUpdateDelegate;
        private readonly Action<IRawDataProvider, Containers<double>> dataUpdateDelegate;
        private readonly Action<bool> calculateDelagate;
        private readonly Action resetResultsDelegate;

        public DaqMethodEnvironmentCallback(
            Action<IRawDataProvider, bool> isInMultipleContainerModeUpdateDelegate,
            Action<IRawDataProvider, Containers<double>> dataUpdateDelegate,
            Action<bool> calculateDelagate,
            Action resetResultsDelegate)
        {
            // None of the actions are checked for null here, because each forwarding method checks
            // its own action on every call.
            this.isInMultipleContainerModeUpdateDelegate = isInMultipleContainerModeUpdateDelegate;
            this.dataUpdateDelegate = dataUpdateDelegate;
            this.calculateDelagate = calculateDelagate;
            this.resetResultsDelegate = resetResultsDelegate;
        }

        public void SetIsInMultipleContainer(IRawDataProvider rawDataProvider, bool isMultiple)
        {
            if (this.isInMultipleContainerModeUpdateDelegate != null)
            {
                this.isInMultipleContainerModeUpdateDelegate(rawDataProvider, isMultiple);
            }
        }

        public void UpdateData(IRawDataProvider rawDataProvider, Containers<double> data)
        {
            if (this.dataUpdateDelegate != null)
            {
                this.dataUpdateDelegate(rawDataProvider, data);
            }
        }

        /// <summary>
        /// The flag passes through unchanged, so the receiving action decides whether to navigate
        /// to the results after calculating.
        /// </summary>
        public void Calculate(bool navigateToResults)
        {
            if (this.calculateDelagate != null)
            {
                this.calculateDelagate(navigateToResults);
            }
        }

        public void ResetResults()
        {
            if (this.resetResultsDelegate != null)
            {
                this.resetResultsDelegate();
            }
        }
    }
}
