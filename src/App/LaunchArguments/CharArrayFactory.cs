namespace App.LaunchArguments
{
    internal sealed class CharArrayFactory
    {
        internal static char[] CreateCharArray(int length)
        {
            return new char[length];
        }
    }
}
