/*
 * Holds a name paired with XML text for binding, each raising a change notification only when set
 * to a different value; both are fixed at construction and can only be changed from inside the
 * class.
 */
using GalaSoft.MvvmLight;

namespace ImportWizard
{
    internal class NamedXmlViewModel : ViewModelBase
    {

        private string _name;

        private string _xml;

        /// <summary>
        /// The constructor writes the fields directly, so creating an instance raises no property
        /// change notifications.
        /// </summary>
        public NamedXmlViewModel(string name, string xml) 
        {
            _name = name;
            _xml = xml;
        }
        public string Name
        {
            get => _name;
            private set
            {
                if (string.Equals(_name, value)) return;
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Xml
        {
            get => _xml;
            private set
            {
                if (string.Equals(_xml, value)) return;
                _xml = value;
                RaisePropertyChanged(() => Xml);
            }
        }
    }
}
