/*
 * Holds the shared set of sample types that every sample editor refers to. SampleTypesWithoutOne
 * builds a new list on each read, leaving out any type whose Id is 1.
 */
using NormeRex.Data.Xml;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    class SampleTypesViewModel : ViewModelBase
    {
        readonly ObservableCollection<SampleTypeViewModel> _sampleTypeViewModels = new ObservableCollection<SampleTypeViewModel>();

        public IEnumerable<SampleTypeViewModel> SampleTypes => _sampleTypeViewModels;

        /// <summary>
        /// It is recomputed on every access and raises no change notification when types are added
        /// or cleared.
        /// </summary>
        public List<SampleTypeViewModel> SampleTypesWithoutOne =>
            _sampleTypeViewModels.Where(x => x.Id != 1).ToList();

        public void AddSampleType(SampleTypeViewModel item)
        {
            _sampleTypeViewModels.Add(item);
        }

        public void ClearSampleTypes()
        {
            _sampleTypeViewModels.Clear();
        }
    }
}
