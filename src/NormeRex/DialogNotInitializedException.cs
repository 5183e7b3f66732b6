/*
 * An exception created either with no arguments, leaving the message to the base class, or with a
 * given message.
 */
using System;

namespace NormeRex
{
    public class DialogNotInitializedException : Exception
    {
        public DialogNotInitializedException():base()
        {
        }
        public DialogNotInitializedException(String message) : base(message)
        {
        }
    }
}
