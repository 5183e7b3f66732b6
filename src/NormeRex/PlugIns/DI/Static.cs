namespace NormeRex.PlugIns.DI
{
    /// <summary>
    /// Typed values for expressions whose other branch is of a reference type (WindowsUsersGateway answers no
    /// identity with Static.Null&lt;ISecurityIdentity&gt;()).
    /// </summary>
    public static class Static
    {
        public static T Null<T>() where T : class
        {
            return null;
        }
    }
}
