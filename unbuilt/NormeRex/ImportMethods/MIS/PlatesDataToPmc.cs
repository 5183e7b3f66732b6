using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System.Diagnostics;
using NormeRex.Common;

using MANTAENUMSLib;
using MATRIXDATALib;

namespace NormeRex.ImportMethods.MIS
{
	/// <summary>
	/// Converts plates data into the
	/// NormeRex Pmc format.
	/// </summary>
	public static class PlatesDataToPmc
	{
		/// <summary>
		/// Gets an array of plates, based on the given readings.
		/// Each plate contains one assayMatrix.
		/// </summary>
		/// <param name="platesData">the platesData object containing tests data</param>
		/// <param name="namesOfMatrices">Names of the matrices on each plate (taken from the assay XML file)</param>
		/// <param name="isDataSpectral">
		/// True if the plate is a spectral plate; false otherwise.
		/// This parameter controls which method will be used to determine the matrix type.
		/// </param>
		/// <param name="isRack">If true, only capillaries that are mounted in the rack will be returned.</param>
		/// <param name="assayMatrices">an array of assayMatrix (outputed)</param>
		/// <returns>an array of plates (i.e. ArrayOfReal)</returns>
		public static Containers<double> Convert(PlatesData platesData, List<string> namesOfMatrices,
			bool isDataSpectral, bool isRack, out assayMatrix[] assayMatrices)
		{
			MeasurementsWrapper wrapper = ExtractMeasurementsWrapper(platesData);
			return ConvertToPmc(wrapper, namesOfMatrices, isDataSpectral, isRack, out assayMatrices);
		}

		/// <returns>
		/// A MeasurementsWrapper, which specifically wraps measurment details for use with MIS.
		/// </returns>
		static private MeasurementsWrapper ExtractMeasurementsWrapper(PlatesData platesData)
		{
			{
				if (platesData == null)
					throw new ArgumentNullException("platesData");
			}
			IMatrixDataCollection[] mdcArray = GetMdcArray(platesData);

			int numPlates = mdcArray.Length;
			if (numPlates == 0)
				throw new ArgumentException("PlatesData object does not contain any plates");

			// The matrix count of the first plate is used for every plate.
			int numMatrices = mdcArray[0].Count;
			if (numMatrices == 0)
				throw new ArgumentException("PlatesData object does not contain any matrices");
			Logger.Write.Debug(string.Format("MIS import detected {0} plates with {1} matrices.", numPlates, numMatrices));

			return WrapMeasurements(mdcArray, numPlates, numMatrices);
		}

		static private MeasurementsWrapper WrapMeasurements(IMatrixDataCollection[] mdcArray,
			int numPlates, int numMatrices)
		{
			if (numPlates < 1)
				throw new ArgumentException("Measurements data must contain at least one plate.", "numPlates");
			if (numMatrices < 1)
				throw new ArgumentException("Measurements data must contain at least one matrix.", "numMatrices");

			// Plates and matrices are built lazily from index ranges; the wrapper constructors
			// materialise them with ToArray, so all COM reads happen here.
			return new MeasurementsWrapper(
				Enumerable.Range(0, numPlates).Select(p => new MeasurementsWrapper.Plate(
					Enumerable.Range(0, numMatrices).Select(
						m => GetCommonMatrixData(mdcArray, p, m)).Select(
							(ICommonMatrixData cmd) => new MeasurementsWrapper.WellData(
								GetWellDataEnumerator(cmd), cmd.Type))
				))
			);
		}

		/// <summary>
		/// Creates an array of plates (i.e. Pmc.Containers).
		/// Each plate contains a list of matrices.
		/// Also, creates the correlated assayMatrix objects.
		/// </summary>
		static private Containers<double> ConvertToPmc(MeasurementsWrapper wrapper,
			List<string> namesOfMatrices, bool isDataSpectral, bool isRack,
			out assayMatrix[] assayMatrices)
		{
			var containers = new List<Container<double>>(); // The array of plates to return
			var generatedMatrixDefinitions = new List<assayMatrix>();
			// With more than one matrix per plate each definition gets a numbered ID such as
			// "Raw1", "Raw2"; with a single matrix the format has no placeholder and the ID stays
			// "Raw". Only the first plate's matrix count decides this.
			var rawDataIDs = "Raw" + (wrapper.Plates[0].Data.Length > 1 ? "{0}" : "");

			for (int p = 0; p < wrapper.Plates.Length; p++)
			{
				MeasurementsWrapper.Plate plate = wrapper.Plates[p];

				// Convert each matrix of the current plate into a Matrix2D<double>
				var plateMatrices = new List<IMatrix<double>>();
				for (int m = 0; m < plate.Data.Length; m++)
				{
					assayMatrixType matrixType;
					IMatrix<double> commonMatrix = ConvertToMatrix(plate.Data[m], isRack, out matrixType);
					// Empty matrices are dropped from the plate, so matrix positions in a
					// container can shift relative to m and to namesOfMatrices.
					if (commonMatrix == null || commonMatrix.NumPositions == 0)
						continue;
					plateMatrices.Add(commonMatrix);
					// Definitions come only from plate 0, so later plates are assumed to share its
					// matrix layout and types.
					if (p == 0) // Generate a matrix definition for the first plate only
					{
						// Indexing namesOfMatrices by m assumes the list has at least as many
						// names as the first plate has matrices, even for matrices skipped as
						// empty.
						assayMatrix generatedea = commonMatrix.ResolveMatrixDefinition(string.Format(rawDataIDs, m + 1),
						                                                               namesOfMatrices[m],
						                                                               isDataSpectral ? assayMatrixType.Spectrum : matrixType);
						generatedMatrixDefinitions.Add(generatedea);
					}
				}

				containers.Add(new Container<double>(plateMatrices));
			}

			assayMatrices = generatedMatrixDefinitions.ToArray();
			return new Containers<double>(containers, namesOfMatrices);
		}

		/// <summary>
		/// Creates a Matrix2D or Matrix1D from the given data enumerator,
		/// depending on the type of reading.
		/// If there are no readings at all, null is returned.
		/// </summary>
		/// <param name="wellData">object with Data, its matrix type, and the number of cycles</param>
		/// <param name="isRack">If true, only capillaries that are mounted in the rack will be returned.</param>
		/// <param name="type">outputs the type of the matrix</param>
		/// <returns>a Matrix1D or Matrix2D, or null if there are no readings</returns>
		static private IMatrix<double> ConvertToMatrix(MeasurementsWrapper.WellData wellData, bool isRack, out assayMatrixType type)
		{
			switch (wellData.Type)
			{
				case READINGTYPE.READINGTYPE_ENDPOINT:
					// readings = [w1 w2 w3 ... wN]
					var endpointReadings = GetEndpointData(wellData.Data, isRack);

					type = assayMatrixType.Real;
					try
					{
						// The factory is enumerated here, inside the try, so the lazily thrown
						// NoReadingsException from GetEndpointData surfaces within this block.
						return ContainersFactory.CreateSingleContainerSingleMatrixSinglePoint(endpointReadings).First().First();
					}
					catch (NoReadingsException)
					{
						// This is an expected exception when there are no readings
					}
					return null; //  i.e. When there are no readings at all!

				case READINGTYPE.READINGTYPE_KINETICS:
					// GetKineticData resets again and advances inside its own loop, so this
					// positioning only matters to code that reads Current before that.
					wellData.Data.Reset(); // Bring the IEnumerator to a usable state
					wellData.Data.MoveNext();
					// readings = [(t1 w1) (t2 w1) (t3 w1) ... (tN w1)] 
					//				[(t1 w2) (t2 w2) (t3 w2) ... (tN w2)]  w0 ... wM
					//				[(t1 wM) (t2 wM) (t3 wM) ... (tN wM)]
					var kineticReadings = GetKineticData(wellData.Data);

					type = assayMatrixType.Kinetics;
					var kineticsDataOnly = ContainersFactory.CreateSingleContainerSingleMatrixKinetics(kineticReadings).First().First();

					// If no position has any points, there are no kinetic readings
					if (((Matrix2D<double>)kineticsDataOnly).All(pos => (pos).HasPoints == false))
						return null;

					return kineticsDataOnly;

				case READINGTYPE.READINGTYPE_SCAN:
					throw new NotImplementedException("READINGTYPE_SCAN is not yet implemented");

				default:
					throw new NotImplementedException("ReadingType is not supported");
			}
		}

		/// <summary>
		/// Gets reading (i.e. well) from an enumerator containing well data.
		/// The enumerator is expected to be positioned on the first well already.
		/// </summary>
		/// <param name="enumeratorWells">An enumerator containing Wells data.</param>
		/// <param name="isRack">If true, reading stops at the first well without a valid reading.</param>
		/// <returns>An enumerable reading (i.e. well) from an enumerator containing Wells data.</returns>
		/// <exception cref="NoReadingsException">Thrown when there are no readings.</exception>
		static private IEnumerable<double> GetEndpointData(IEnumerator enumeratorWells, bool isRack)
		{
			bool hasValidReading = false;
			do
			{
				bool hasValue;
				double reading = GetEndpointReading(enumeratorWells, out hasValue);

				// Indicate that we have successfully read a valid reading
				if (hasValue && !hasValidReading)
					hasValidReading = true;

				// Stop at missing capillaries (i.e. daughter plate but no rack)
				if (isRack && !hasValue)
					yield break;

				// Outside a rack, wells without a valid reading are still yielded, so positions
				// stay aligned with the well order.
				yield return reading;
			}
			while (enumeratorWells.MoveNext());
			// Throw a special exception of task completed, but no valid readings
			if (!hasValidReading)
				throw new NoReadingsException();
		}

		static private double GetEndpointReading(IEnumerator enumeratorWells, out bool hasValue)
		{
			var endpointWell = enumeratorWells.Current as IEndpointWellData;
			if (endpointWell == null) throw new NullReferenceException("enumeratorWells is null");

			// Any status other than OK marks the reading as missing, although its value is still
			// returned.
			hasValue = endpointWell.ReadStatus == READSTATUS.READSTATUS_OK;

			return endpointWell.Reading;
		}

		/// <summary>
		/// Returns an enumertor (for MANTAObjLib.IWellData)
		/// all of the wells in an ICommonMatrixData
		/// </summary>
		static private IEnumerator GetWellDataEnumerator(ICommonMatrixData cmd)
		{
			var cmdWells = cmd.Wells as IEnumerable;
			if (cmdWells == null)
				throw new InvalidOperationException("ICommonMatrixData Wells is null");
			var enumWells = cmdWells.GetEnumerator();
			// Reset followed by MoveNext leaves the enumerator on the first well, which
			// GetEndpointData requires because it reads Current before advancing.
			enumWells.Reset(); // This statement puts the IEnumerator to an unuseable state
			enumWells.MoveNext(); // Now it is useable!
			return enumWells;
		}

		static private ICommonMatrixData GetCommonMatrixData(IMatrixDataCollection[] mdcArray, int zPlateNum, int zMatrixNum)
		{
			// The COM collection is 1-based, so the 0-based matrix index is shifted by one.
			return mdcArray[zPlateNum].Item(zMatrixNum + 1) as ICommonMatrixData;
		}

		/// <summary>
		/// Convert a PlatesData object to an array of IMatrixDataCollection (i.e. Plates)
		/// </summary>
		static private IMatrixDataCollection[] GetMdcArray(PlatesData platesData)
		{
			// iterate through the plates collection in the read data object
			return (from object plate in platesData.Plates as IEnumerable
			        select plate as IMatrixDataCollection).ToArray();
		}

		static private Tuple<double, double> GetKineticPoint(IEnumerator kineticCycles)
		{
			var kineticCycle = kineticCycles.Current as IKineticItemData;
			if (kineticCycle == null) throw new NullReferenceException("IKineticItemData is null");

			var tD = kineticCycle.Time;
			var rD = kineticCycle.Reading;
			return new Tuple<double, double>(tD, rD);
		}

		static private IEnumerator GetKineticCyclesDataEnumerator(IEnumerator enumeratorWells)
		{
			var kineticWell = enumeratorWells.Current as IKineticWellData;
			if (kineticWell == null) throw new NullReferenceException("IKineticWellData enumeratorWells is null");

			// Wells with zero cycles return null so the caller yields an empty list and keeps one
			// position per well.
			if (kineticWell.NumCycles == 0)
				return null;

			var enumeratorCycles = (kineticWell.Cycles as IEnumerable)?.GetEnumerator();
			if (enumeratorCycles == null) throw new NullReferenceException("enumeratorCycles is null");

			return enumeratorCycles;
		}

		static private IEnumerable<Tuple<double, double>> GetKineticReadingsForPosition(IEnumerator enumeratorCycles)
		{
			// Reset before the loop so all cycles are read from the first one.
			enumeratorCycles.Reset();
			while (enumeratorCycles.MoveNext())
			{
				yield return GetKineticPoint(enumeratorCycles);
			}
		}

		static private IEnumerable<IEnumerable<Tuple<double,double>>> GetKineticData(IEnumerator enumeratorWells)
		{
			// Reset first, because the enumerator arrives already positioned on the first well and
			// that well would otherwise be skipped.
			enumeratorWells.Reset();
			while (enumeratorWells.MoveNext())
			{
				var enumeratorCycles = GetKineticCyclesDataEnumerator(enumeratorWells);
				if (enumeratorCycles == null)
				{
					// if kinetic reading has no cycle, an empty list is returned
					yield return new List<Tuple<double, double>>();
					continue;
				}
				yield return GetKineticReadingsForPosition(enumeratorCycles);
			}
		}
	}
}
