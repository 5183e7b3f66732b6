/*
 * Undo/redo step that inserts or removes a fixed set of samples in a user layout held as XML. Each
 * call deserializes the layout, flattens it into one sample list, changes that list at the
 * recorded positions, writes the list back into the layout and returns it serialized again.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;
using NormeRex.Desktop.RackLayoutEditor.Control.ViewModels;

namespace NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo
{
    internal class AddRemoveEditorAction : IEditorAction
    {
        #region Fields

        /// <summary>
        /// Keys are positions in the flattened sample list, and values are the samples that belong
        /// at those positions.
        /// </summary>
        private readonly Dictionary<int, SampleViewModel> _groupSequenceSamples;

        private readonly bool _isAdd;

        #endregion

        #region Constructors

        public AddRemoveEditorAction(bool isAdd, Dictionary<int, SampleViewModel> groupSequenceSamples)
        {
            _isAdd = isAdd;
            _groupSequenceSamples = groupSequenceSamples;
        }

        #endregion

        #region Methods

        public string Undo(string xmlSource)
        {
            return AddRemove(xmlSource, false);
        }

        public string Redo(string xmlSource)
        {
            return AddRemove(xmlSource, true);
        }

        private string AddRemove(string xmlSource, bool isForward)
        {
            var userLayout = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(xmlSource);
            var samples = userLayout.MakeSampleListFromUserLayoutType();

            // True when isForward equals _isAdd, so redoing an add or undoing a remove inserts,
            // and the other two cases remove.
            if(!(isForward ^ _isAdd))
            {
                // Ascending order makes each key the sample's final position: with keys 2 and 5,
                // inserting at 2 first leaves 5 pointing at the right slot.
                foreach (KeyValuePair<int, SampleViewModel> sample in _groupSequenceSamples.OrderBy(x => x.Key))
                {
                    samples.Insert(sample.Key, sample.Value);
                }
            }
            else
            {
                // Descending order keeps the lower keys valid: removing at 5 before 2 does not
                // shift the sample at 2.
                foreach (KeyValuePair<int, SampleViewModel> sample in _groupSequenceSamples.OrderByDescending(x => x.Key))
                {
                    samples.RemoveAt(sample.Key);
                }
            }

            userLayout.MakeUserLayoutTypeFromSampleList(samples);

            return NormeRexObjectSerializer.SerializeToString(userLayout);
        }

        #endregion
    }
}
