namespace App.LaunchArguments
{
    internal sealed class StringArrayFactory
    {
        internal static string[] CreateStringArray(int length)
        {
            return new string[length];
        }
    }
}
