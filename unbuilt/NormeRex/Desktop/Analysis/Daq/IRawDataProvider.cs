/*
 * Contract for a source that runs an acquisition from a configuration and the used layout
 * positions. It raises events for each position read, each finished container and completion, and
 * exposes progress and the measurements gathered so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NormeRex.Data.Pmc;


namespace NormeRex.Desktop.Analysis.Daq
{
	public interface IRawDataProvider
	{
		event Action<IRawDataProvider> PositionRead;
		event Action<IRawDataProvider> ContainerCompleted;
		event Action<IRawDataProvider> Completed;

		void Start(AssayDaqConfiguration configuration, List<BitArray> layoutUsedPositions, bool testMode = false);
		void Stop();

		int GetPositionPointsCompleted(uint position);
		uint CurrentPosition { get; }
		int CurrentContainer { get; }
		int CurrentMatrix { get; }
		bool IsInMultipleContainerMode { get; }


		uint GetHighestPositionWithData();
		Containers<double> GetCurrentMeasurements();
	}
}
