/*
 * Event data for a change to the transform list. One constructor reports the index of a removed
 * transform; the other reports a transform whose input changed, along with its new input id.
 * Properties that the chosen constructor leaves unset keep their defaults: 0 for the index and
 * null for the id.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
    public class EditorControlTransformsEventArgs : EventArgs
    {
        public EditorControlTransformsEventArgs(int uRemovedTransformIndex)
        {
            RemovedTransformIndex = uRemovedTransformIndex;
        }

        public EditorControlTransformsEventArgs(int uUpdatedInputTransformIndex, string newInputId)
        {
            UpdatedInputTransformIndex = uUpdatedInputTransformIndex;
            NewInputId = newInputId;
        }

        public int RemovedTransformIndex { get; }

        public int UpdatedInputTransformIndex { get; }

        public string NewInputId { get; }
    }
}
