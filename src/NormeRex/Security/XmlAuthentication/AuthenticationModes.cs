namespace NormeRex.Security.XmlAuthentication
{
    /// <summary> The session mode a derived module sets (WindowsAuthentication: Windows). </summary>
    public enum SessionMode
    {
        Windows
    }

    /// <summary> The authentication mode a derived module sets (WindowsGroupAuthentication: MultiUser). </summary>
    public enum AuthenticationMode
    {
        MultiUser
    }
}
