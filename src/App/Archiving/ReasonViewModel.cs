/*
 * Presents one electronic-signature reason as a toggle. Id, Name and Description read straight
 * from the wrapped reason, while Value is a local flag that starts false.
 */
using System;
using GalaSoft.MvvmLight;
using NormeRex.Security.Data.Models;

namespace App.Archiving
{
    internal class ReasonViewModel : ViewModelBase, IOperation
    {
        private readonly ElectronicSignatureDefinitionsReason _reason;

        private bool _value;

        public ReasonViewModel(ElectronicSignatureDefinitionsReason reason)
        {
            _reason = reason ?? throw new ArgumentNullException(nameof(reason));
        }

        public string Id => _reason.Id;

        public string Name => _reason.Name;

        public string Description => _reason.Description;

        public bool Value
        {
            get { return _value; }
            set
            {
                // Equal assignments return early, so PropertyChanged fires only on a real change
                // and a reset that leaves the value as it is raises no event.
                if (_value == value) return;
                _value = value;
                RaisePropertyChanged("Value");
            }
        }
    }
}
