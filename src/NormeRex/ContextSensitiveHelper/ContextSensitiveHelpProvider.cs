/*
 * Provides a static factory that hands out context-sensitive helpers typed only as the interface.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using NormeRex.Common.Util;
using log4net;

namespace NormeRex.ContextSensitiveHelper
{
    public class ContextSensitiveHelpProvider
    {
        public ContextSensitiveHelpProvider()
        {
        }

        /// <summary>
        /// Each call returns a fresh instance; nothing is cached.
        /// </summary>
        public static IContextSensitiveHelper CreateSensitiveHelper()
        {
            return new ContextSensitiveHelper();
        }
    }
}
