/*
 * Wraps a SampleViewModel for editing in a grid row, next to the SampleTypesViewModel that
 * supplies the choice of types. The constructor subscribes to the sample's PropertyChanged and
 * re-raises each change under the same property name, so listeners on this wrapper see the
 * sample's edits as their own.
 */
using System.ComponentModel;

namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    using GalaSoft.MvvmLight;
    using NormeRex.Data.Xml;

    internal class SampleEditorViewModel : ViewModelBase
    {
        #region Fields

        private SampleTypesViewModel grid;
        private SampleViewModel sample;

        #endregion

        #region Constructors

        public SampleEditorViewModel(SampleViewModel sample, SampleTypesViewModel grid)
        {
            this.Sample = sample;
            this.Grid = grid;
            // The subscription is made only here, so assigning Sample later leaves this handler
            // attached to the sample passed in.
            this.Sample.PropertyChanged += this.Property_Changed;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a reference to the sample this <see cref="SampleEditorViewModel"/> model is based upon
        /// </summary>
        public SampleViewModel Sample
        {
            get
            {
                return this.sample;
            }

            set
            {
                this.sample = value;
                this.RaisePropertyChanged("Sample");
            }
        }

        /// <summary>
        /// Gets or sets a reference to <see cref="SampleTypesViewModel"/> view model
        /// </summary>
        public SampleTypesViewModel Grid
        {
            get
            {
                return this.grid;
            }

            set
            {
                this.grid = value;
                this.RaisePropertyChanged("Grid");
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Passing the name on unchanged is what lets listeners switch on names such as Group,
        /// Replicates or Type.
        /// </summary>
        private void Property_Changed(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }
        #endregion
    }
}
