using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>
	/// Base class for plate-related operations (i.e. everything but excitation spect
	/// scan, emission spectrum scan and rapid kinetics. Operations to be imported are
	/// described by class derived from <see cref="IOperationWithMode"/>. This class
	/// does all the hard work of determining matrix addresses, names, ids and against
	/// these addresses generating IDs. The actual matrix creation is left to derived
	/// classes.
	/// </summary>
	/// <typeparam name="T">Type of operation in the model.</typeparam>
	internal abstract class PlateOperationImporterBase<T> : OperationImporterBase<T>
		where T : class, IOperationWithMode
	{
		/// <summary>
		/// Determines whether the operation sould be imported as two-channel. This information
		/// is defined by particular operation rather than by enumerating measurements.
		/// </summary>
		protected virtual bool IsTwoChannel => false;

		/// <summary>
		/// Determines whether the operation sould be imported as kinetic. This information
		/// is defined by particular operation rather than by enumerating measurements.
		/// </summary>
		protected bool HasRepeats => Repeats > 1;

		/// <summary>
		/// Gets the number of windows. This information
		/// is defined by particular operation rather than by enumerating measurements.
		/// </summary>
		protected virtual int WindowCount => 1;

		/// <summary>
		/// Determines whether there are multiple windows. This information
		/// is defined by particular operation rather than by enumerating measurements.
		/// </summary>
		private bool HasWindows => WindowCount > 1;

		/// <summary>
		/// Determines whether the operation sould be imported as kinetic. This information
		/// is defined by particular operation rather than by enumerating measurements.
		/// </summary>
		protected virtual bool IsKinetic => HasRepeats || HasWindows;

		/// <summary>
		/// Gets parameters of mode the operation should be imported in.
		/// </summary>
		private mode Mode => Operation.mode ?? new mode();

		/// <summary>
		/// Determines whether the operation sould be imported as scan (i.e. plate scan supporting
		/// multiple positions.
		/// </summary>
		protected bool IsScan => Mode.numberOfColumnsSpecified && Mode.numberOfRowsSpecified;

		/// <summary>
		/// Gets the number of scan positions per row.
		/// </summary>
		protected int PositionWidth => Mode.numberOfColumns;

		/// <summary>
		/// Gets the number of scan rows.
		/// </summary>
		protected int PositionHeight => Mode.numberOfRows;

		/// <summary>
		/// Gets the matrix to be used as template for all matrices.
		/// </summary>
		private Matrix MatrixTemplate { get; }

		/// <summary>
		/// Gets the array of matrix addresses.
		/// </summary>
		protected MatrixAddress[] Addresses { get; }

		protected PlateOperationImporterBase(T operation, PlateDimensions dimensions, int repeats, Version version)
			: base (operation, dimensions, repeats, version)
		{
			// The template must be built before addresses are enumerated, and both depend on the
			// operation and repeats set by the base constructor.
			MatrixTemplate = BuildMatrixTemplate();
			// Addresses are materialized once so that matrix definitions and imported matrices are
			// produced in the same order and count.
			Addresses = EnumerateAddresses().ToArray();
		}

		protected override IEnumerable<Matrix> GetMatrixDefinition()
		{
			return Addresses.Select(CreateMatrixDefinition);
		}

		private Matrix BuildMatrixTemplate()
		{
            var matrix = new Matrix {
                Name = OperationName,
                Id = OperationId,
                NumericalFormatting = Formatting
			};
            if (IsScan) {
                // Scan takes precedence over kinetic, so a scan with repeats is split into one
                // scan matrix per repeat instead of becoming a kinetic matrix.
                return matrix.Scan();
            }
            if (IsKinetic) {
                // Without repeats, kinetics come only from windows and are indexed by cycle; with
                // repeats they are indexed by time.
                return !HasRepeats
                    ? matrix.CycleKinetics().WithAxes(GetWindowAxis(), GetResultAxis())
                    : matrix.TimeKinetics().WithAxes(GetTimeAxis(), GetResultAxis());
            }
            return matrix.Endpoint();
		}

		/// <summary>
		/// Makes a clone of default matrix definition that has to be adjusted for the addresse it
		/// describes.
		/// </summary>
		/// <returns>Matrix definition without information about channel, window or repeat.</returns>
		protected Matrix GetMatrixDefinitionBase()
		{
			// A clone is returned because SetAddress appends to Name and Id in place, which would
			// otherwise accumulate suffixes on the shared template.
			return MatrixTemplate.Clone();
		}

		/// <summary>
		/// Gets the matrix definition for a matrix at a given address.
		/// </summary>
		/// <param name="address">Matrix address.</param>
		/// <returns>Final definition of matrix on given address.</returns>
		protected virtual Matrix CreateMatrixDefinition(MatrixAddress address)
		{
			return SetAddress(GetMatrixDefinitionBase(), address);
		}

		/// <summary>
		/// Adds address information to matrix definition. It is the same for all
		/// operation types, the difference is in the matrix type itself.
		/// </summary>
		/// <param name="matrix">Matrix definition.</param>
		/// <param name="address">Matrix address.</param>
		/// <returns></returns>
		protected Matrix SetAddress(Matrix matrix, MatrixAddress address)
		{
			matrix.Name += GetNameSuffix(address);
			matrix.Id += GetIdSuffix(address);
			return matrix;
		}

		/// <summary>
		/// Enumerates all the matrix addresses and returns the enumerable of that.
		/// </summary>
		/// <returns>Enumerable of addresses.</returns>
		private IEnumerable<MatrixAddress> EnumerateAddresses()
		{
			// Order is channel, then repeat, then window; with 2 channels, 3 repeats and 2 windows
			// this yields 12 addresses.
			foreach (var channel in EnumerateChannels()) {
				foreach (var repeat in EnumerateRepeats()) {
					foreach (var window in EnumerateWindows()) {
						// The constructor takes window before repeat, unlike the loop nesting
						// order.
						yield return new MatrixAddress(channel, window, repeat);
					}
				}
			}
		}

		/// <summary>
		/// Enumerates the repeats.
		/// </summary>
		/// <returns>IEnumerable of repeat numbers which is possibly empty.</returns>
		private IEnumerable<int?> EnumerateRepeats()
		{
			// Repeats get their own addresses only for scans; for non-scan kinetics the repeats
			// stay inside one kinetic matrix.
			return (IsScan && HasRepeats) ? GetRange(Repeats) : GetDefaultRange();
		}

		/// <summary>
		/// Enumerates the channels of the matrix.
		/// </summary>
		/// <returns>IEnumerable of channel numbers which is possibly empty.</returns>
		protected virtual IEnumerable<int?> EnumerateChannels()
		{
			return !IsTwoChannel ? GetDefaultRange() : GetRange(2);
		}

		/// <summary>
		/// Enumerates the windows.
		/// </summary>
		/// <returns>IEnumerable of window numbers which is possibly empty.</returns>
		private IEnumerable<int?> EnumerateWindows()
		{
			// Windows get their own addresses only when there are multiple windows and the
			// operation is a scan or has repeats; for plain multi-window measurements windows form
			// the kinetic axis instead.
			return ((!IsScan && !HasRepeats) || !HasWindows) ? GetDefaultRange() : GetRange(WindowCount);
		}

		protected static IEnumerable<int?> GetRange(int count)
		{
			// Ranges are one-based, e.g. GetRange(3) yields 1, 2, 3.
			return Enumerable.Range(1, count).Select(i => new int?(i));
		}

		/// <summary>
		/// Gets an array containing single null value. This is to be joined with
		/// enumeration of values on given axis where matrix address applies to
		/// all values on axis.
		/// </summary>
		/// <returns>Array containing single null value.</returns>
		protected static IEnumerable<int?> GetDefaultRange()
		{
			// A single null coordinate means the address covers the whole axis, so nesting it
			// keeps the address count unchanged.
			return new int?[] { null };
		}

		public override IMatrix<double>[] Import(exportProtocolScreenOperationData operationData)
		{
			return EnumerateMatrices(operationData).ToArray();
		}

		/// <summary>
		/// Enumerates all the matrices that describe single operation as enumerable. This
		/// methods creates parsers describing the parsing of the matrices then using aggregate
		/// generates the matrices and finally creates a single enumerable for all operation
		/// matrices.
		/// </summary>
		/// <param name="operationData">Input data describing whole operation.</param>
		/// <returns>Enumerable of all operation matrices.</returns>
		private IEnumerable<IMatrix<double>> EnumerateMatrices(exportProtocolScreenOperationData operationData)
		{
			return Addresses.SelectMany(a => {
				// Positions are filtered by the repeat and window of the address, and null
				// coordinates accept every data point.
				var positions = EnumeratePositions(operationData, Parsers.GetFilter(a));
				// Each address may produce several matrices, which must match the definitions
				// produced for that address in the same order.
				return GetParsers(GetValueParser(a)).Select(p => p.Parse(positions));
			});
		}

		/// <summary>
		/// Creates a single parser for a given channel. This method is intended to be overridden
		/// in derived classes. Each derived class then have its own method for each required
		/// combination of ValueParser and generally multiple parser. This class provides single
		/// parser for each call.
		/// </summary>
		/// <param name="valueParser">Result parser.</param>
		/// <returns>Matrix parser array (equal to {<paramref name="valueParser"/>}).</returns>
		protected virtual IEnumerable<MatrixParserBase> GetParsers(ValueParser valueParser)
		{
			return new[] { CreateMatrixParser(valueParser) };
		}

		/// <summary>
		/// Creates an instance of <see cref="MatrixParserBase"/> on the base
		/// of value parser describing analysis of single position (i.e. signal or result
		/// on one channel) and settings taken from the operation definition.
		/// </summary>
		/// <param name="valueParser">Measurement parser for single position.</param>
		/// <returns></returns>
		protected MatrixParserBase CreateMatrixParser(ValueParser valueParser)
		{
			if (IsScan) {
				return new ScanMatrixParser(valueParser, PositionWidth, PositionHeight);
			}
			if (IsKinetic) {
				// Kinetic matrices use time as the argument when repeats exist and the window
				// number otherwise, matching the template axes.
				return new KineticMatrixParser(HasRepeats ? Parsers.Time : Parsers.Window, valueParser);
			}
			return new EndpointMatrixParser(valueParser);
		}

		private string GetNameSuffix(MatrixAddress address)
		{
			var suffix = string.Join(", ", EnumerateNameSuffixes(address));
			// No suffix is added when the address has no coordinates, so endpoint matrices keep
			// the plain operation name.
			return !string.IsNullOrEmpty(suffix) ? $" ({suffix})" : "";
		}

		protected virtual IEnumerable<string> EnumerateNameSuffixes(MatrixAddress address)
		{
			if (address.Window != null) {
				yield return $"Window {address.Window}";
			}
			if (address.Repeat != null) {
				yield return $"Repeat {address.Repeat}";
			}
		}
				
		private string GetIdSuffix(MatrixAddress address)
		{
			var suffix = string.Join("-", EnumerateIdSuffixes(address));
			// Id suffixes are joined with dashes, e.g. window 2 and repeat 1 give "-2-1".
			return (!string.IsNullOrEmpty(suffix)) ? $"-{suffix}" : "";
		}

		protected virtual IEnumerable<string> EnumerateIdSuffixes(MatrixAddress address)
		{
			if (address.Window != null) {
				yield return $"{address.Window}";
			}
			if (address.Repeat != null) {
				yield return $"{address.Repeat}";
			}
		}

		/// <summary>
		/// Gets a value parser for given address.
		/// </summary>
		/// <param name="address">Matrix address.</param>
		/// <returns>Parser used to get values for given address.</returns>
		protected virtual ValueParser GetValueParser(MatrixAddress address)
		{
			return Parsers.Result1;
		}
	}
}
