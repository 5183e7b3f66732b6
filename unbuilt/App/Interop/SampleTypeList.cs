using System.Collections.ObjectModel;
using static NormeRex.Data.Layout.LayoutDetails;

namespace App.Interop
{
	/// <summary>
	/// Class holding the sample types of a layout
	/// </summary>
	internal class SampleTypeList
	{
		/// <summary>
		/// Private field for sample types collection
		/// </summary>
		private readonly ObservableCollection<SampleTypeViewModel> sampleTypeCollection;

		/// <summary>
		/// Constructor to initialize sample type collection
		/// </summary>
		public SampleTypeList()
		{
			this.sampleTypeCollection = new ObservableCollection<SampleTypeViewModel>();
		}

		/// <summary>
		/// Property to get current sample type collection
		/// </summary>
		public ObservableCollection<SampleTypeViewModel> SampleTypeCollection
		{
			get { return this.sampleTypeCollection; }
		}

		/// <summary>
		/// Method to populate the collection with the sample types
		/// of the given layout
		/// </summary>
		/// <param name="newLayout">Layout defined by the user</param>
		public void LoadSampleTypes(Layout newLayout)
		{
			// Clearing first means reloading replaces the list rather than appending duplicates.
			this.SampleTypeCollection.Clear();
            // The sample types are read through the BaseLayout cast, so the layout must derive
            // from it.
            var sampleTypes = ((BaseLayout)newLayout).SampleTypes;
            for (int ii = 0; ii < sampleTypes.Length; ii++)
            {
                var sampleType = sampleTypes[ii];
                this.SampleTypeCollection.Add(new SampleTypeViewModel(sampleType));
            }
		}
	}
}
