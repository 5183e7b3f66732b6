/*
 * Holds imported readings as plates of well data: each Plate copies its WellData sequence into an
 * array, and each WellData pairs a non-generic enumerator over well items with its reading type.
 */
using System;
using System.Collections;
using System.Linq;
using MANTAENUMSLib;

namespace NormeRex.ImportMethods.MIS
{
	/// <summary>
	/// Wraps the data from an instance of PlatesData.
	/// </summary>
	internal class MeasurementsWrapper
	{
		public MeasurementsWrapper(System.Collections.Generic.IEnumerable<Plate> plates)
		{
			// ToArray runs any lazy query passed in once, right here.
			this.Plates = plates.ToArray();
		}

		public Plate[] Plates { get; }

		internal class Plate
		{
			public Plate(System.Collections.Generic.IEnumerable<WellData> wellData)
			{
				this.Data = wellData.ToArray();
			}

			public WellData[] Data { get; private set; }
		}

		internal class WellData
		{
			public WellData(IEnumerator data, READINGTYPE type)
			{
				this.Data = data;
				this.Type = type;
			}

			/// <summary>
			/// Readers advance or reset this shared enumerator in place.
			/// </summary>
			public IEnumerator Data { get; private set; }

			public READINGTYPE Type { get; private set; }
		}
	}
}
