/*
 * Registers LayoutManager and QuickProtocolEditorDataHub as singletons on top of the shared
 * desktop container.
 */
using NormeRex.Desktop.QuickProtocolEditor.Core;
using NormeRex.Desktop.Shared;

namespace Conversions
{
    class QuickProtocolEditorContainer : NormeRexDesktopContainer
    {
        public QuickProtocolEditorContainer ()
        {
            RegisterSingleton <LayoutManager>();
            RegisterSingleton<QuickProtocolEditorDataHub>();
        }

    }
}
