/*
 * Holds one delimiter option: a fixed name, an editable value and a selected flag. Each change to
 * the value or the flag raises a property notification and then calls the owner's callback.
 */
using GalaSoft.MvvmLight;
using System;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class DelimiterViewModel : ViewModelBase
    {
        /// <summary>
        /// Optional. It is called after every change to Value or IsSelected.
        /// </summary>
        private readonly Action m_onUpdated;
        private readonly string m_name;
        private string m_value;
        private bool m_isSelected;

        public DelimiterViewModel(string name, string value, bool isSelected, Action onUpdated)
        {
            m_name = name;
            m_value = value;
            m_isSelected = isSelected;
            m_onUpdated = onUpdated;
        }

        public string Name => m_name;

        public string Value
        {
            get => m_value;
            set
            {
                // There is no equality check, so assigning the same value still notifies and calls
                // the callback.
                m_value = value;
                RaisePropertyChanged(() => Value);
                m_onUpdated?.Invoke();
            }
        }

        public bool IsSelected
        {
            get => m_isSelected;
            set
            {
                m_isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                m_onUpdated?.Invoke();
            }
        }
    }
}
