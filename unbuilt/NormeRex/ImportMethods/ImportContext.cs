using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// MarshalByRef implementation describing the current container measurements.
	/// </summary>
	public class ImportContext : System.MarshalByRefObject
	{
		/// <summary>
		/// Derives from MarshalByRefObject, so calls across an application domain boundary reach
		/// this single instance instead of a copy.
		/// </summary>
		private readonly DataType _importDataType;
		private readonly SupportedMeasurements _measurements;
		private readonly BaseLayout _layout;
		private readonly string _config;
		/// <summary>
		/// Optional; null means file access falls back to the current identity in
		/// ImpersonationExtensions.
		/// </summary>
		private IImpersonationService _impersonationService = null;
		/// <summary>
		/// Internal, so callers build contexts through the static factories or WithConfig.
		/// </summary>
		internal ImportContext(DataType importDataType, SupportedMeasurements measurements, BaseLayout layout, string config)
		{
			_importDataType = importDataType;
			_measurements = measurements;
			_layout = layout;
			_config = config;
		}

		public DataType DataType { get { return _importDataType; } }

		public SupportedMeasurements Measurements { get { return _measurements; } }

		public BaseLayout Layout { get { return _layout; } }

		/// <summary>
		/// Contains extra information to be passed to the import methods.
		/// </summary>
		public string Config { get { return _config; } }

		/// <summary>
		/// Impersonation service implementation used for file access.
		/// This does not have to be set.
		/// </summary>
		public IImpersonationService ImpersonationService
		{
			get
			{
				return _impersonationService;
			}
			set
			{
				_impersonationService = value;
			}
		}

		/// <summary>
		/// Creates an import context with no measurements.
		/// </summary>
		/// <param name="config"></param>
		/// <returns></returns>
		public static ImportContext ForMeasurements(string config = null)
		{
			// Measurements and layout both stay null, so consumers must handle a null
			// Measurements.
			return ForMeasurements(null, null, config);
		}

		public static ImportContext ForMeasurements(SupportedMeasurements measurements, string config = null)
		{
			return ForMeasurements(measurements, null, config);
		}

		public static ImportContext ForMeasurements(SupportedMeasurements measurements, BaseLayout layout, string config = null)
		{
			return Create(DataType.Measurement, measurements, layout, config);
		}

		public static ImportContext Create(DataType dataType, SupportedMeasurements measurements, BaseLayout layout, string config = null)
		{
			return new ImportContext(dataType, measurements, layout, config);
		}
	}
}
