namespace App.LaunchArguments
{
    internal sealed class StringEqualityHelper
    {
        internal static bool AreEqual(string first, string second)
        {
            return first == second;
        }
    }
}
