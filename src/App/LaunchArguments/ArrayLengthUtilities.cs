namespace App.LaunchArguments
{
    internal sealed class ArrayLengthUtilities
    {
        internal static int GetArrayLength(string[] array)
        {
            return array.Length;
        }
    }
}
