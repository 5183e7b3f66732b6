/*
 * Event data carrying the identifier of a help topic to open; it is set once at construction and
 * then only read.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl.Models
{
    public class OpenHelpTopicRequestedEventArgs : EventArgs
    {
        private readonly string mTopicId;

        public OpenHelpTopicRequestedEventArgs(string topicId)
        {
            this.mTopicId = topicId;
        }

        public string TopicId
        {
            get { return mTopicId; }
        }
    }
}
