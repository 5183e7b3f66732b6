using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;


namespace MiraVia
{
	///<summary>
	/// Represents a array of Position overlays. We also extend (inherit)
	/// IOverlays which is an inteface that allow us to apply certain operations
	/// to its child classes but not know their exact type. This is a really
	/// good way to be able to find overlays of unknown types but treat them 
	/// like they're known by using polymorphism.
	///</summary>
	public class PosOverlays : IOverlays
	{ 
		// Constructors
		public PosOverlays()
		{
		}

		// Methods
		///<summary>
		/// Adds an overlay object to the list.
		///</summary>
		public void AddOverlay(PosOvelay overlay)
		{
			Debug.Assert(overlay != null);

			// Duplicates are not checked; the same overlay can be added twice.
			rangeOfOverlays.Add(overlay);
		}

		// Properties
		///<summary>
		/// Gets a reference to the range of overlays
		///</summary>
		[XmlElement("Overlay")]
		public List<PosOvelay> RangeOfOverlays
		{
			// XmlSerializer fills this getter-only list through Add, so the field must stay
			// initialized.
			get { return rangeOfOverlays; }
		}

		///<summary>
		/// Gets a value at a particular index.
		///</summary>
		[XmlIgnore]
		public PosOvelay this[int index]
		{
			// Throws ArgumentOutOfRangeException when index is negative or not below Count.
			get { return rangeOfOverlays[index]; }
		}

		///<summary>
		/// Gets the number of items in the collection.
		///</summary>
		[XmlIgnore]
		public int Count
		{
			get { return rangeOfOverlays.Count; }
		}

		// Members
		[XmlIgnore]
		List<PosOvelay> rangeOfOverlays = new List<PosOvelay>();
	}
}
