namespace NormeRex.Macro
{
    /// <summary>
    /// Stands for a formatter and also reads the keys of another one: keys are written in the form
    /// of the formatter it stands for, and the other form is matched before it, so a longer form
    /// that holds the shorter one (e.g. "{{{key}}}" and "{key}") is taken whole.
    /// </summary>
    public class ProxyKeyFormatter : DualKeyFormatter
    {
        public ProxyKeyFormatter(IMacroKeyFormatter formatter, IMacroKeyFormatter proxied)
            : base(formatter, proxied, formatter)
        {
        }
    }
}
