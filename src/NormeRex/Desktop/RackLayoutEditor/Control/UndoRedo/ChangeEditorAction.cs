/*
 * Undo/redo step that sets one integer property of one sample (type id, group or replicates) in a
 * user layout held as XML. The sample is addressed by a single index counted across the samples of
 * all group sequences in order. Redo writes the new value and undo writes the old one, each time
 * deserializing the XML, editing it and serializing it again.
 */
using System;
using System.Linq.Expressions;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.RackLayoutEditor.Control.Helpers;
using NormeRex.Desktop.RackLayoutEditor.Control.ViewModels;

namespace NormeRex.Desktop.RackLayoutEditor.Control.UndoRedo
{
    internal class ChangeEditorAction : IEditorAction
    {
        public enum SampleValue
        {
            Type,
            Group,
            Replicates
        }

        #region Fields

        /// <summary>
        /// Index counted across all group sequences' samples in order, not within one group.
        /// </summary>
        private readonly int _sampleIndex;

        private readonly int _newValue;

        private readonly int _oldValue;

        private readonly SampleValue _changeType;

        #endregion

        #region Constructors

        public ChangeEditorAction(int sampleIndex, SampleValue changeType, int newValue, int oldValue)
        {
            _sampleIndex = sampleIndex;
            _changeType = changeType;
            _newValue = newValue;
            _oldValue = oldValue;
        }

        #endregion

        #region Methods

        public string Undo(string xmlSource)
        {
            return ChangeProperty(xmlSource, false);
        }

        public string Redo(string xmlSource)
        {
            return ChangeProperty(xmlSource,true);
        }

        private string ChangeProperty(string xmlSource, bool isForward)
        {
            var userLayout = NormeRexObjectSerializer.DeserializeString<UserLayoutType>(xmlSource);
            // position is the running count of samples in the groups already passed.
            int position = 0, groupSequenceIndex = 0, sampleIndex = 0;

            // Finds the group holding the flat index and the offset inside it. With group sizes 3
            // and 4 and _sampleIndex 5: 5 < 3 fails and position becomes 3, then 5 < 7 holds,
            // giving group 1 and offset 2.
            for (int groupSequenceCounter = 0; groupSequenceCounter < userLayout.GroupSequence.Items.Length; groupSequenceCounter++)
            {
                if(_sampleIndex < (userLayout.GroupSequence.Items[groupSequenceCounter].Sample.Length) + position)
                {
                    groupSequenceIndex = groupSequenceCounter;
                    sampleIndex = _sampleIndex - position;
                    break;
                }

                // If no group contains the index, the loop ends with both indices still 0, so the
                // first sample of the first group is the one changed.
                position = position + userLayout.GroupSequence.Items[groupSequenceCounter].Sample.Length;
            }


            // isForward picks _newValue for redo and _oldValue for undo.
            switch(_changeType)
            {
                case SampleValue.Type:
                    userLayout.GroupSequence.Items[groupSequenceIndex].Sample[sampleIndex].TypeId = isForward?_newValue:_oldValue;
                    break;

                case SampleValue.Group:
                    userLayout.GroupSequence.Items[groupSequenceIndex].Sample[sampleIndex].Group = isForward?_newValue:_oldValue;
                    break;

                case SampleValue.Replicates:
                    userLayout.GroupSequence.Items[groupSequenceIndex].Sample[sampleIndex].Replicates = isForward ? _newValue : _oldValue ;
                    break;
            }

            return NormeRexObjectSerializer.SerializeToString(userLayout);
        }

        #endregion
    }
}
