namespace NormeRex.Data
{
	/// <summary>
	/// Report content specific constants.
	/// </summary>
	public static class ReportElementsUserFriendlyNames
	{
		/// <summary>
		/// The user friendly name for the report element of type Evaluations Table
		/// </summary>
		public const string EvaluationsTable = "Evaluations Table";

		/// <summary>
		/// The user friendly name for the report element of type Validations table.
		/// </summary>
		public const string ValidationsTable = "Validations Table";

		/// <summary>
		/// The user friendly name for the report element of type Advice Table
		/// </summary>
		public const string AdviceTable = "Advice Table";

		/// <summary>
		/// The user friendly name for the report element of type Sample Table
		/// </summary>
		public const string SampleTable = "Sample Table";

		/// <summary>
		/// The user friendly name for the report element of type SampleTableCustomColumns
		/// </summary>
		public const string SampleTableCustomColumns = "Sample Table (Custom Columns)";

		/// <summary>
		/// The user friendly name for the report element of type Matrix Table.
		/// </summary>
		public const string MatrixTable = "Matrix Table";

		/// <summary>
		/// The user friendly name for the report element of type histogram.
		/// </summary>
		public const string Histogram = "Histogram";

		/// <summary>
		/// The user friendly name for the report element of type layout.
		/// </summary>
		public const string Layout = "Layout";

		/// <summary>
		/// The user friendly name for the report element of type matrix view.
		/// </summary>
		public const string MatrixView = "Matrix View";

		/// <summary>
		/// The user friendly name for the report element of the measurement metadata.
		/// </summary>
		public const string MeasurementMetaData = "Measurement Meta Data";

		/// <summary>
		/// The user friendly name for the report element of Text
		/// </summary>
		public const string Text = "Text";

		/// <summary>
		/// The user friendly name for the report element of type notes.
		/// </summary>
		public const string Notes = "Notes";

		/// <summary>
		/// The friendly name for the report element that display information about the measurements file that was imported to the matrix
		/// </summary>
		public const string ImportCertification = "Import Certification";

		/// <summary>
		/// The user friendly name for the report element of the electronic signatures.
		/// </summary>
		public const string ElectronicSignature = "Electronic Signature(s)";

		/// <summary>
		/// The user friendly name for the report element of type XY Plot.
		/// </summary>
		public const string XYPlot = "XY Plot";

		/// <summary>
		/// The user friendly name for the report element of type Curve Overlay.
		/// </summary>
		public const string CurveOverlay = "Curve Overlay";

		/// <summary>
		/// The user friendly name for the report element of type scatter.
		/// </summary>
		public const string ScatterPlotXY = "Scatter Plot XY";

		/// <summary>
		/// The user friendly name for the report element of transforms configuration.
		/// </summary>
		public const string TransformsConfiguration = "Transforms Configuration";

		/// <summary>
		/// The user friendly name for the report element TransformContent.
		/// </summary>
		public const string TransformContent = "Transform Content";

		/// <summary>
		/// The user friendly name for the report element of Script.
		/// </summary>
		public const string Script = "Script";

		/// <summary>
		/// The user friendly name for the report element of QC Results.
		/// </summary>
		public const string QcResults = "QC Results";

        /// <summary>
        /// The user friendly name for the report element of type Report XML.
        /// </summary>
        public const string ReportXml = "Report XML";
    }
}
