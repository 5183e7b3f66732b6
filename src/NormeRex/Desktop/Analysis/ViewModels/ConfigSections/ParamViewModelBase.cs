/*
 * Wraps one parameter entry for data binding: the constructor copies its identifier, title and
 * starting value, and edits to the value notify bindings and then the derived class. Read-only
 * state combines the entry's flag with a local override.
 */
using System;

using GalaSoft.MvvmLight;

using NormeRex.Data;

namespace NormeRex.Desktop.Analysis.ViewModels.ConfigSections
{
    public abstract class ParamViewModelBase : ViewModelBase
    {
        private readonly ParamEntryDetails _details;

        private const double Epsilon = 1e-5;

        private double _data;
        private readonly string _id;
        private readonly string _name;

        private bool _readOnly;

        protected ParamViewModelBase(ParamEntryDetails details)
        {
            if (details == null) throw new ArgumentNullException(nameof(details));
            _details = details;
            _id = details.Id;
            _name = details.NameTitle;
            // The value is copied once, so later changes to details.Data are not picked up here.
            _data = details.Data;
        }

        public ParamEntryDetails Details
        {
            get { return _details; }
        }

        public double Data
        {
            get { return _data; }
            set
            {
                // A NaN value makes this comparison false, so it is ignored.
                if (!(Math.Abs(_data - value) > Epsilon)) return;

                SetData(value);
                RaiseValueChanged();
            }
        }

        public string Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        public bool IsReadOnlyOverride
        {
            get { return _readOnly; }
            set
            {
                if (_readOnly == value) return;
                _readOnly = value;
                // Only IsReadOnly is raised, since bindings read that combined value.
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        public bool IsReadOnly
        {
            get { return Details.IsReadOnly || IsReadOnlyOverride; }
        }

        /// <summary>
        /// Unlike the Data setter, this updates the value and notifies bindings without calling
        /// RaiseValueChanged.
        /// </summary>
        public void SetData(double data)
        {
            if (Math.Abs(_data - data) < Epsilon) return; // just skip

            _data = data;
            RaisePropertyChanged(() => Data);
        }

        protected abstract void RaiseValueChanged();
    }
}
