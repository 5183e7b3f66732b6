namespace NormeRex.PlugIns.Configuration
{
    /// <summary>
    /// Holds the current account and accepts new ones.
    /// </summary>
    public interface IEnvironment
    {
        IAccount CurrentAccount { get; }
        void RegisterAccount(IAccount account);
    }
}
