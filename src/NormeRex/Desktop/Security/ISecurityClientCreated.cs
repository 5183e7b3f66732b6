namespace NormeRex.Desktop.Security
{
    /// <summary>
    /// Marks a container in which the security client has been created: the client registers it
    /// on construction, and the desktop container disposes the client on its own disposal only
    /// when it is registered. Nothing implements or resolves it.
    /// </summary>
    public interface ISecurityClientCreated
    {
    }
}
