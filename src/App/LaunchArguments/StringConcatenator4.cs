namespace App.LaunchArguments
{
    internal sealed class StringConcatenator4
    {
        internal static string Concatenate(string first, string second, string third, string fourth)
        {
            return first + second + third + fourth;
        }
    }
}
