namespace NormeRex.Security.XmlAuthentication
{
    /// <summary> The session mode a derived module sets (110's Windows log-in: Windows). </summary>
    public enum SessionMode
    {
        Windows
    }

    /// <summary> The authentication mode a derived module sets (026's Windows-group log-in: MultiUser). </summary>
    public enum AuthenticationMode
    {
        MultiUser
    }
}
