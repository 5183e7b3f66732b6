/*
 * Opens the macro editor as a modal dialog owned by the main window, with both windows resolved
 * from the dependency container. ShowDialog hands the configuration and macro bundle to the hosted
 * editor control and blocks until the dialog closes. It then returns whether the dialog was
 * accepted, together with the control's final expression.
 */
#region Using Directives

using System;

using Generated;

using JetBrains.Annotations;

using NormeRex.Desktop.Controls;
using NormeRex.Macro;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

#endregion

namespace NormeRex.Desktop.Controls
{
    public class MacroEditor : IMacroEditor
    {
        #region Fields

        [NotNull]
        private readonly IDependencyContainer _Container;

        #endregion

        #region Constructors and Destructors

        public MacroEditor([NotNull] IDependencyContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            _Container = container;
        }

        #endregion

        #region Properties

        [NotNull]
        private IDependencyContainer Container
        {
            get
            {
                return _Container;
            }
        }

        #endregion

        #region Contract Methods

        public MacroEditorResult ShowDialog(MacroEditorConfiguration? configuration, IMacroBundle? macros)
        {
            IMainWindow mainWindow = Container.Resolve<IMainWindow>();
            MacroEditorWindow window = Container.Resolve<MacroEditorWindow>();
            // The configuration must not be null despite the nullable parameter, because Title is
            // read from it before anything else.
            window.Title = configuration!.Title;
            window.editorControl.Configuration = configuration;
            window.editorControl.Bundle = macros;
            window.Owner = mainWindow.Self;
            // A null dialog result becomes false. The expression is returned either way, so
            // callers must check the flag.
            var result = window.ShowDialog().GetValueOrDefault();
            return new MacroEditorResult(result, window.editorControl.Expression);
        }

        #endregion
    }
}
