using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>Turns the data of one protocol operation into the matrices it defines.</summary>
	internal interface IOperationImporter
	{
		string OperationName { get; }

		Matrix[] MatrixDefinition { get; }

		IMatrix<double>[] Import(exportProtocolScreenOperationData operationData);
	}

	/// <summary>Reads the x value (time, repeat, window) of a data point.</summary>
	internal delegate double ArgParser(measurementData data);

	/// <summary>Reads the value (a signal or a result) of a data point as the file writes it.</summary>
	internal delegate string ValueParser(measurementData data);

	/// <summary>Tells the data points that belong to a matrix.</summary>
	internal delegate bool DpFilter(measurementData data);
}
