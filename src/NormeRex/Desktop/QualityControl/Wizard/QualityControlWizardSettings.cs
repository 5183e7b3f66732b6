using System;
using System.Windows;
using NormeRex.QualityControl;

namespace NormeRex.Desktop.QualityControl.Wizard
{
    public class QualityControlWizardSettings
    {
        private readonly Window _owner;
        private readonly QualityControlDataSource _dataSource;
        private readonly IQualityMeasurement _current;

        /// <summary>
        /// The data source is required; the owner window and the current measurement may be null.
        /// </summary>
        public QualityControlWizardSettings(Window owner, QualityControlDataSource dataSource, IQualityMeasurement current = null)
        {
            _owner = owner;
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            _current = current;
        }

        internal Window Owner => _owner;

        public QualityControlDataSource DataSource => _dataSource;

        public IQualityMeasurement Current => _current;

        /// <summary>
        /// The analysis opens the wizard on its open protocol's measurement; the Explorer's QC file editor has none.
        /// </summary>
        public bool IsExternalQCEditor => _current != null;
    }
}
