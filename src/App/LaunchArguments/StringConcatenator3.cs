namespace App.LaunchArguments
{
    internal sealed class StringConcatenator3
    {
        internal static string Concatenate(string first, string second, string third)
        {
            return first + second + third;
        }
    }
}
