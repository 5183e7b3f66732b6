namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Represents a user defined expression function
    /// </summary>
    /// <param name="arg">The list of arguments the method has</param>
    public delegate string ExpressionFunc(string arg);
}
