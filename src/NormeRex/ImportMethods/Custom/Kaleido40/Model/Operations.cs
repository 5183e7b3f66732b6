using System;
using System.Xml.Serialization;

namespace NormeRex.ImportMethods.Custom.Kaleido40.Model
{
	/// <summary>An operation of the protocol, known by its name and guid.</summary>
	public interface IOperationBase
	{
		string name { get; }

		string guid { get; }
	}

	/// <summary>An operation read in a mode (a plate scan gives the columns and rows of points in a well).</summary>
	public interface IOperationWithMode : IOperationBase
	{
		mode mode { get; }
	}

	/// <summary>A light operation (fluorescence, luminescence) with its filter module's emission wavelengths.</summary>
	public interface ILightOperation : IOperationWithMode
	{
		filterModuleSettings filter_Module_Settings { get; }
	}

	/// <summary>A time-resolved (HTRF) fluorescence operation.</summary>
	public interface ITimeResolvedFluorescence : ILightOperation
	{
	}

	[Serializable]
	public abstract partial class operationBase : IOperationWithMode
	{
		[XmlElement("mode")]
		public mode mode { get; set; }

		[XmlAttribute]
		public string name { get; set; }

		[XmlAttribute]
		public string guid { get; set; }
	}

	[Serializable]
	public abstract partial class lightOperationBase : operationBase, ILightOperation
	{
		[XmlElement("filter_Module_Settings")]
		public filterModuleSettings filter_Module_Settings { get; set; }
	}

	[Serializable]
	public partial class absorbanceOperation : operationBase
	{
	}

	[Serializable]
	public partial class luminescenceUltraSensitiveOperation : operationBase
	{
	}

	[Serializable]
	public partial class fluorescencePolarizationOperation : operationBase
	{
	}

	[Serializable]
	public partial class fluorescenceOperation : lightOperationBase
	{
	}

	[Serializable]
	public partial class luminescenceOperation : lightOperationBase
	{
	}

	[Serializable]
	public partial class timeResolvedFluorescenceOperation : lightOperationBase, ITimeResolvedFluorescence
	{
	}

	/// <summary>The reading mode; a plate scan gives the number of columns and rows of points read in a well.</summary>
	[Serializable]
	public partial class mode
	{
		[XmlAttribute]
		public int numberOfColumns { get; set; }

		[XmlIgnore]
		public bool numberOfColumnsSpecified { get; set; }

		[XmlAttribute]
		public int numberOfRows { get; set; }

		[XmlIgnore]
		public bool numberOfRowsSpecified { get; set; }
	}

	[Serializable]
	public partial class filterModuleSettings
	{
		[XmlElement("emission_Wavelength")]
		public int[] emission_Wavelength { get; set; }
	}
}
