namespace NormeRex.Data.Roslyn
{
    /// <summary>
    /// A convenince interface to a namespace that is build on top of the <see cref="NormeRex.Data.Xml.ScriptMethod"/> definition.
    /// This interface is used to by the analysis plugin to check if the scripting assembly can be build. IF not the reason is dispayed to a used
    /// </summary>
    public interface IScriptNamespace
    {
        /// <summary>
        /// Gets the name of the method
        /// </summary>
        string Name { get; }
    }
}
