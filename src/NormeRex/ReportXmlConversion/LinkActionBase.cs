/*
 * Empty abstract base type; OpenHelpLinkAction derives from it.
 */
namespace NormeRex.ReportXmlConversion
{
    public abstract class LinkActionBase
    {
    }
}
