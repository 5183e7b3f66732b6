/*
 * Names the two places a file can be: Local or Online.
 */
namespace XmlToExcel
{
    public enum FileLocation
    {
        Local,
        Online
    }
}
