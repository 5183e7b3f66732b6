using System;

namespace App.Archiving
{
    /// <summary>
    /// The hyperlink actions handed to the message box manager for a message without links: none.
    /// </summary>
    internal static class ActionArraySlot
    {
        public static readonly Action[] Actions = new Action[0];
    }
}
