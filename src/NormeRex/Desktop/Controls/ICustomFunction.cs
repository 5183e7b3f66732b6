/*
 * Declares a string-to-string function contract and a source of custom editors.
 */
#region


#endregion

namespace NormeRex.Desktop.Controls;

internal interface ICustomFunction
{
    string Evaluate(string argument);
}

internal interface IEditorCollectionProvider
{
    CustomEditorCollection? GetEditors();
}
