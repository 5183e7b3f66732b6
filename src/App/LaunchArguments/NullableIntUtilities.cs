namespace App.LaunchArguments
{
    internal sealed class NullableIntUtilities
    {
        internal static void ResetNullableInt(ref int? value)
        {
            value = default(int?);
        }
    }
}
