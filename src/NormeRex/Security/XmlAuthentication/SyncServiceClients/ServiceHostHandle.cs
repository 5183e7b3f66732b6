namespace NormeRex.Security.XmlAuthentication.SyncServiceClients
{
    /// <summary>
    /// The handle of a service host SimpleXmlAuthentication keeps (its ServiceHost field); nothing reads it.
    /// </summary>
    public class ServiceHostHandle
    {
    }
}
