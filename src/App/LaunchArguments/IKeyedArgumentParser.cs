namespace App.LaunchArguments
{
    /// <summary>
    /// Marks the argument parsers of the analysis application's launch arguments.
    /// </summary>
    internal interface IKeyedArgumentParser
    {
    }
}
