/*
 * Event data carrying a single help topic id, stored as given without a null check.
 */
using System;

namespace NormeRex.MatrixTransform.EditorControl
{
   public class OpenHelpTopicRequestedEventArgs : EventArgs
   {
      public OpenHelpTopicRequestedEventArgs( string topicId )
      {
         TopicId = topicId;
      }

      public string TopicId { get; }
   }
}
