/*
 * Holds an ordered list of steps, serialized as repeated Step elements, and applies one layout id
 * to every step at once. Adding goes through Step.AddLightLayout, which skips steps that already
 * hold the id. Removal checks HasLayout first, so Step.RemoveLightLayout never throws for a step
 * that lacks the id. Listeners get a "Steps" change notice after every bulk add, but after a
 * removal only when some step actually changed.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace MiraVia
{
    public class Sequence : INotifyPropertyChanged
    {
        #region Fields

        private List<Step> _steps = new List<Step>();

        #endregion Fields

       
        #region Constructors

        public Sequence()
        {
        }

        #endregion Constructors

        #region Properties

        [XmlElement("Step")]
        public List<Step> Steps
        {
            // Returns the live list and has no setter; XmlSerializer fills it through this getter,
            // and edits made directly through it raise no change notice.
            get { return _steps; }
        }

        [XmlIgnore]
        public Step this[int index]
        {
            get { return _steps[index]; }
        }

        [XmlIgnore]
        public int Count
        {
            get { return _steps.Count; }
        }

        #endregion Properties

        #region Methods

        public void AddStep(Step newStep)
        {
            Debug.Assert(newStep != null, "MiraVia.AddStep: newStep was null");

            _steps.Add(newStep);
        }

        public void AddLayoutToAllSteps(int id)
        {
            Debug.Assert(id >= 0, "MiraVia.AddLayoutToAllSteps: invalid id");

            for (int i = 0; i < _steps.Count; i++)
                _steps[i].AddLightLayout(id);

            // Raised even when every step already held the id, or when there are no steps at all.
            RaisePropertyChanged("Steps");
        }

        public void RemoveLayoutFromAllSteps(int id)
        {
            Debug.Assert(id >= 0, "MiraVia.RemoveLayoutFromAllSteps: invalid id");

            bool removed = false;

            for (int i = 0; i < _steps.Count; i++)
            {
                // This check keeps the removal from throwing ArgumentOutOfRangeException, which
                // RemoveLightLayout does for an id the step lacks.
                if (_steps[i].HasLayout(id))
                {
                    _steps[i].RemoveLightLayout(id);
                    removed = true;
                }
            }

            if (removed)
                RaisePropertyChanged("Steps");
        }

        #endregion Methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            Debug.Assert(!string.IsNullOrEmpty(name), "MiraVia.RaisePropertyChanged: name was invalid");

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
