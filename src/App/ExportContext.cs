namespace App
{
	using System;
	using System.Globalization;
	using NormeRex.Data.Persistence;

	internal class ExportContext
	{
		private readonly CultureInfo _culture;
		private readonly ExportType _type;
		private readonly bool _showSingleMatrixName;
		private readonly bool _showSingleContainerName;

		/// <summary>
		/// Culture and type are stored as given and are not null-checked. By default a heading
		/// appears only when there is more than one container or matrix.
		/// </summary>
		public ExportContext(
			CultureInfo culture, ExportType type,
			bool showSingleContainerName = false, bool showSingleMatrixName = false)
		{
			_culture = culture;
			_type = type;
			_showSingleContainerName = showSingleContainerName;
			_showSingleMatrixName = showSingleMatrixName;
		}

		///<summary> Gets the culture to use when doing string conversions.</summary>
		public CultureInfo Culture
		{
			get { return _culture; }
		}

		///<summary> Gets the type of export being performed.</summary>
		public ExportType Type
		{
			get { return _type; }
		}

		///<summary> Gets whether or not to show the matrix name, even if there's only one matrix in the file.</summary>
		public bool ShowSingleMatrixName
		{
			get { return _showSingleMatrixName; }
		}

		///<summary> Gets whether or not to show the container name, even if there's only one container in the file.</summary>
		public bool ShowSingleContainerName
		{
			get { return _showSingleContainerName; }
		}
	}
}
