/*
 * Wraps a SampleType for display, exposing its id, its name and a brush parsed from its colour
 * text.
 */
using System.Windows.Media;

using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls.LayoutEditor.ViewModels
{
    public class SampleTypeViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly SampleType mSampleType;

        public SampleTypeViewModel(SampleType sampleType)
        {
            mSampleType = sampleType;
        }

        public int Id => mSampleType.Id;
        public string Name => mSampleType.Name;

        public SolidColorBrush Colour
        {
            get
            {
                var colour = ColorConverter.ConvertFromString(mSampleType.Colour);
                // A null conversion result falls back to a white brush. Each read builds a fresh
                // brush.
                return colour == null ? new SolidColorBrush(Colors.White) : new SolidColorBrush((Color)colour);
            }
        }

        /// <summary>
        /// Returns a separate SampleType with the three fields copied, so changes to the result
        /// leave the wrapped instance untouched.
        /// </summary>
        public SampleType ToSampleType() => new SampleType()
        {
            Colour = mSampleType.Colour,
            Id = mSampleType.Id,
            Name = mSampleType.Name
        };
    }
}
