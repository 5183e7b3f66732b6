using static NormeRex.Data.Layout.LayoutDetails;

namespace App.Interop
{
    /// <summary>
    /// A container that can be attached to and detached from a layout.
    /// </summary>
    internal interface IContainer
    {
        /// <summary>
        /// The property name is spelled ConteinerIndex; implementers and callers must use this
        /// exact spelling.
        /// </summary>
        int ConteinerIndex { get; }

        void AttachLayout(Layout layout);

        void DetachLayout(Layout layout);
    }
}
