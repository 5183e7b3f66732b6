using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;

namespace MiraVia
{
	///<summary>
	/// Represents the file that we store all our layout and sequence 
	/// information in. Contains layouts and sequence. 
	/// e.g. LayoutsSequence.xml
	///</summary>
	public class LayoutsSequence : INotifyPropertyChanged
	{
		// Constructors
		public LayoutsSequence(){}

		///<summary>
		/// Adds a new layout to the layouts list
		///</summary>
		public void AddLayout(Layout newLayout)
		{
			LayoutsElement.AddLayout(newLayout);
			// The field object itself is never replaced, so this name is the only signal bound
			// screens get. Changes made directly on LayoutsElement are not announced.
			RaisePropertyChanged("LayoutsElement");
		}

		///<summary>
		/// Removes a layout for the layouts list
		///</summary>
		public void RemoveLayoutById(int id)
		{
			// Debug.Assert runs only in debug builds; release builds pass negative ids straight
			// through.
			Debug.Assert(id >= 0);

			LayoutsElement.RemovelayoutById(id);
			RaisePropertyChanged("LayoutsElement");
		}

		///<summary>
		/// Gets a layout from the list of layouts by its layout ID.
		///</summary>
		public Layout GetLayout(int layoutId)
		{
			Debug.Assert(layoutId >= 0);

			// Linear scan where the first layout with a matching ID wins.
			foreach(Layout currentLayout in LayoutsElement.RangeOfLayouts)
			{
				if(currentLayout.ID == layoutId)
				{
					return currentLayout;
				}
			}

			// Returned when no layout has the ID, so callers must check for null.
			return null;
		}

		///<summary>
		/// Determines if the layouts list already has a layout with this id.
		/// This is used to a check before a layout is added to make sure it does not
		/// already exist
		///</summary>
		public bool HasLayoutId(int id)
		{
			Debug.Assert(id >= 0);

			// AddLayout here does no duplicate check; call this first to keep IDs unique.
			return LayoutsElement.HasLayoutId(id);
		}

		///<summary>
		/// Adds a step to the list of steps.
		///</summary>
		public void AddStep(Step newStep)
		{
			Debug.Assert(newStep != null);

			// Always adds to the end
			SequenceElement.AddStep(newStep);

			RaisePropertyChanged("SequenceElement");
		}

		// Properties
		[XmlElement("Layouts")]
		public Layouts LayoutsElement = new Layouts();

		/// <summary>
		/// These fields start filled, so a file missing either element still deserializes to empty
		/// containers rather than null.
		/// </summary>
		[XmlElement("Sequence")]
		public Sequence SequenceElement = new Sequence();

		// Events
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(String propertyName)
		{
			Debug.Assert(!String.IsNullOrEmpty(propertyName));

			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
