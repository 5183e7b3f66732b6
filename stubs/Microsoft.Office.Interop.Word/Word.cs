// Stand-in for the Word interop assembly (Microsoft Office, not served): the types our code names, no Word behind them.
namespace Microsoft.Office.Interop.Word
{
    /// <summary>Word's application object (ImportWizard's WordApplicationHolder holds one; it is never started here).</summary>
    public interface Application
    {
    }
}
