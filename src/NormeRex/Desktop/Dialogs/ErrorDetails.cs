/*
 * Holds a message to show for an error plus three flags that adjust how it is shown; only the
 * message is fixed at construction.
 */
using System;

namespace NormeRex.Desktop.Dialogs
{
    public class ErrorDetails
    {
        // PUBLIC
        public ErrorDetails(RichTextMessage message)
        {
            // The message is tested as a string, so an empty message is rejected too, with
            // ArgumentNullException in both cases.
            if (string.IsNullOrEmpty(message))
                throw new ArgumentNullException(nameof(message));
            _message = message;
        }

        public RichTextMessage Message
        {
            get { return _message; }
        }
        public bool IsInformational
        {
            get { return _isInformational; }
            set { _isInformational = value; }
        }
        public bool HideOnlineButton
        {
            get { return _hideOnlineButton; }
            set { _hideOnlineButton = value; }
        }
        public bool HideFixPrompt
        {
            get { return _hideFixPrompt; }
            set { _hideFixPrompt = value; }
        }


        // PRIVATE
        private readonly RichTextMessage _message;
        /// <summary>
        /// All three flags default to false.
        /// </summary>
        private bool _isInformational;
        private bool _hideOnlineButton;
        private bool _hideFixPrompt;
    }
}
