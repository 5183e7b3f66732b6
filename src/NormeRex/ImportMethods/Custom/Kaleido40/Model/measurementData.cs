using System;
using System.Xml.Serialization;

namespace NormeRex.ImportMethods.Custom.Kaleido40.Model
{
	/// <summary>
	/// One data point of an operation: the plate and well it was read on, the repeat and window (and, for plate
	/// scans, the point within the well), the time, and the signals and results of its channels.
	/// </summary>
	[Serializable]
	public partial class measurementData
	{
		[XmlElement]
		public string Plate_Barcode { get; set; }

		[XmlElement]
		public string Well_ID { get; set; }

		[XmlElement]
		public int Repeat { get; set; }

		[XmlElement]
		public int Window { get; set; }

		[XmlElement]
		public int Point_X { get; set; }

		[XmlElement]
		public int Point_Y { get; set; }

		/// <summary>Time since the start of the measurement (hh:mm:ss.fff).</summary>
		[XmlElement]
		public measurementValue Time { get; set; }

		[XmlElement]
		public measurementValue Signal_Channel_1 { get; set; }

		[XmlElement]
		public measurementValue Signal_Channel_2 { get; set; }

		[XmlElement]
		public measurementValue Result_Channel_1 { get; set; }

		[XmlElement]
		public measurementValue Result_Channel_2 { get; set; }

		[XmlElement]
		public measurementValue Result_Ratio { get; set; }

		[XmlElement]
		public measurementValue Result_HTRFRatio { get; set; }

		[XmlElement]
		public measurementValue Result_mP { get; set; }
	}

	/// <summary>A value as the file writes it (a number, or INF/-INF).</summary>
	[Serializable]
	public partial class measurementValue
	{
		[XmlText]
		public string Value { get; set; }
	}
}
