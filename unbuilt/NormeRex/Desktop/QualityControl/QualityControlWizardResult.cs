/*
 * Immutable outcome of one wizard run, created only through the two factories. A failed result has
 * IsSuccess false, a null path and settings, and both flags false. A successful result carries the
 * QC path, the add-to-report flag, the settings and the saved flag, all read from the context.
 */
using NormeRex.Data.Xml;


namespace NormeRex.Desktop.QualityControl
{
	public class QualityControlWizardResult
	{
		private readonly bool _isSuccess;
		private readonly bool _isSaved;
		private readonly string _qcFilePath;
		private readonly bool _addQcToReport;
		private readonly Data.Xml.QualityControl _settings;

		/// <summary>
		/// The constructor is private, so the factories are the only way to create a result.
		/// </summary>
		private QualityControlWizardResult ( bool isSuccess, string qcFilePath, bool addQcToReport, Data.Xml.QualityControl settings, bool isSaved )
		{
			_isSuccess = isSuccess;
			_qcFilePath = qcFilePath;
			_addQcToReport = addQcToReport;
			_settings = settings;
			_isSaved = isSaved;
		}

		public bool IsSuccess => _isSuccess;

		public bool IsSaved => _isSaved;

		public string QcFilePath => _qcFilePath;

		public bool AddQcToReport => _addQcToReport;

		public Data.Xml.QualityControl Settings => _settings;

		public static QualityControlWizardResult CreateFailed ()
		{
			return new QualityControlWizardResult ( false, null, false, null, false );
		}

		public static QualityControlWizardResult CreateSuccess ( string qcFilePath, bool addQcToReport, Data.Xml.QualityControl settings, bool isSaved )
		{
			return new QualityControlWizardResult ( true, qcFilePath, addQcToReport, settings, isSaved );
		}
	}
}
