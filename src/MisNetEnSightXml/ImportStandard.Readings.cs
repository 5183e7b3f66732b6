using System;
using System.Collections.Generic;
using MCREADINGSLib;

namespace MisNetEnSightXml
{
	// The part of ImportStandard that stores the imported results in the readings collection; it stands
	// nowhere in this release and is taken from the 2.0 release of the same reader
	// (MisNetEnSightXml20.ImportStandard), whose members it reads are the same here.
	public partial class ImportStandard
	{
		private void AddResult(IReadings readings, ImportedResult result, int zMatrix, List<IterationResult> iterationResultList)
		{
			// Positions and plate numbers are 1-based in ImportedResult, but the readings store
			// takes zero-based indices.
			int position = result.Position - 1;
			int plateNum = result.PlateNum - 1;
			double value = result.Result;

			if (_importInfo.IsReadingTypeEndpoint)
			{
				MisNet.ReadingsHelpers.AddEndpoint(readings, value, plateNum, zMatrix, position);
			}
			else if (_importInfo.IsReadingTypeKinetic)
			{
				int cycle;
				switch (_kineticHandling)
				{
					// Undefined is the enum's default. It is reached only when a kinetic reading
					// type was set without choosing a handling.
					case KineticHandling.Undefined:
						throw new InvalidProgramException();
					case KineticHandling.IterationsAsCycle:
							cycle = result.Iteration - 1;
						break;
					case KineticHandling.PlateIterationAsCycle:
							cycle = result.PlateIteration - 1;
						break;
					case KineticHandling.IterationLookupList:
						{
							if (iterationResultList == null)
							{
								throw new InvalidProgramException();
							}

							// The cycle is the position of this (iteration, plateIteration) pair
							// in the distinct list built for the matrix. For example, pairs seen
							// as (1,1), (2,1), (1,2) map to cycles 0, 1 and 2. Results from every
							// plate in the matrix share one list.
							int foundIRIndex = iterationResultList.FindIndex(x => x.Iteration == result.Iteration && x.PlateIteration == result.PlateIteration );

							if (foundIRIndex == -1)
							{
								throw new InvalidProgramException();
							}

							cycle = foundIRIndex;

							break;
						}
					default:
						throw new ArgumentOutOfRangeException();
				}

				int time = result.Time;

				// The time attribute is divided by 1000. For example, 6210 becomes 6.21.
				double timeInSeconds = time / 1000.0;

				AddKineticResult(readings, plateNum, zMatrix, value, timeInSeconds, position, cycle);
			}
			else if (_importInfo.IsReadingTypeSpectral)
			{
				double timeInSeconds = result.Time;
				int iteration = result.Iteration - 1;
				AddKineticResult(readings, plateNum, zMatrix, value, timeInSeconds, position, iteration);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		private void AddKineticResult(IReadings readings, int zPlateNumber, int zMatrix, double reading, double timeInSeconds, int zWellNumber, int zCycleNum)
		{
			// When time is cycle, the time value is dropped and only the zero-based cycle number
			// positions the reading.
			if (_importInfo.KineticTimeIsCycle == false)
			{
				MisNet.ReadingsHelpers.AddKineticWithTime(readings, reading, timeInSeconds, zPlateNumber, zMatrix, zWellNumber, zCycleNum);
			}
			else
			{
				MisNet.ReadingsHelpers.AddKineticWithTimeAsCycle(readings, reading, zPlateNumber, zMatrix, zWellNumber, zCycleNum);
			}
		}
	}
}
