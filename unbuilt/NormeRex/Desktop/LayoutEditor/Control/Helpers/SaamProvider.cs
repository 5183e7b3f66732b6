using System;
using System.Windows;
using NormeRex.Data.Helpers;
using NormeRex.Common.Desktop.Saam;

namespace NormeRex.Desktop.LayoutEditor.Control.Helpers
{
    /// <summary>
    /// Contain all information about SAAMs.
    /// </summary>
    public class SaamProvider
    {
        #region Fields (4) 

        /// <summary>
        /// Flag indicating if the fill all unused samples saam is displayed.
        /// </summary>
        public bool IsFillAllUnusedSamplesDisplayed;
    	
        /// <summary>
        /// Saam cosntant to store the fill all unused samples saam's id.
        /// </summary>
        public readonly Guid FillAllUnusedSamplesInformation = Guid.Parse("583EE7AC-15B4-44F4-9015-B9C63C8CEC80");
    	
        /// <summary>
        /// Saam constant to store the fill all unused samples saam's message.
        /// </summary>
        public readonly string FillAllUnusedSamplesMessage = "Double-click on a position to fill the whole layout with the selected sample type.";
    	
        /// <summary>
        /// Set once through SetSaamControl, and used for both adding and removing hints.
        /// </summary>
        private SaamHostControl _saamHostControl;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the SaamProvider class.
        /// </summary>
        /// <param name="saamHostControl">Instance of saam host control to manage saams.</param>
        public SaamProvider(SaamHostControl saamHostControl)
        {
            // Throws ArgumentNullException for a null host, so every instance starts with a
            // control.
            SetSaamControl(saamHostControl);
        }


        #endregion Constructors 

        #region Methods (6) 

        // Public Methods (2) 

        /// <summary>
        /// Removes the fill all unused saam.
        /// </summary>
        public void RemoveFillAllUnusedSamplesSaam()
        {
            // The flag makes repeated calls harmless: removal is requested only once per display,
            // and the flag is cleared immediately, without waiting for the dispatched removal to
            // run.
            if (IsFillAllUnusedSamplesDisplayed)
            {
                SafeCallRemoveById(FillAllUnusedSamplesInformation);
                IsFillAllUnusedSamplesDisplayed = false;
            }
        }

        /// <summary>
        /// Displays the fill all unused samples saam.
        /// </summary>
        public void DisplayFillAllUnusedSamplesSaam()
        {
            // Guards against enqueuing a duplicate hint with the same id while one is already
            // shown.
            if (!IsFillAllUnusedSamplesDisplayed)
            {
                var saam = new SaamSettings(
                    FillAllUnusedSamplesInformation,
                    SaamMessageType.Information,
                    true,
                    true,
                    FillAllUnusedSamplesMessage,
                    null,
                    SaamPosition.TopLeft);
                SafeCallAdd(saam);
                IsFillAllUnusedSamplesDisplayed = true;
            }
        }
        // Private Methods (4) 

        private void SetSaamControl(SaamHostControl saamHostControl)
        {
            if (saamHostControl == null)
            {
                throw new ArgumentNullException("saamHostControl");
            }
            _saamHostControl = saamHostControl;
        }
    
        /// <summary>
        /// A safe call to remove information (synchronized with UI thread).
        /// </summary>
        /// <param name="settingId">The id of the saam to remove.</param>
        private void SafeCallRemoveById(Guid settingId)
        {
            Action safeRemoveById = () => _saamHostControl.RemoveById(settingId);
            SafeCall(safeRemoveById);
        }

        /// <summary>
        /// Enqueues a saam to be added by the SaamHost.
        /// </summary>
        /// <param name="saam">The saam to add.</param>
        private void SafeCallAdd(SaamSettings saam)
        {
            // Unlike removal, adding does not go through SafeCall; the host control's own queue
            // receives the settings, and the display flag is set before the hint necessarily
            // appears.
            _saamHostControl.EnqueueAddSaam(saam);
        }

        private void SafeCall(Action action)
        {
            // The constructor rejects null, so this only returns early if the field is later
            // cleared.
            if (_saamHostControl == null)
            {
                return;
            }
            
            // Runs the action inline when already on the host control's dispatcher thread; from
            // any other thread it is posted with BeginInvoke, so the removal may happen after this
            // method returns.
            if (_saamHostControl.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                action();
            }
            else
            {
                _saamHostControl.Dispatcher.BeginInvoke(action);
            }
        }


        #endregion Methods 
    }
}
