namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// A context-dependent function.
    /// </summary>
    /// <param name="context">The arguments context.</param>
    /// <param name="args">The arguments of the function.</param>
    /// <returns>The result of the function.</returns>
    public delegate string ContextualFunction(IFunctionContext context, string args);
}
