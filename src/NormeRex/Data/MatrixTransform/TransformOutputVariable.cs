namespace NormeRex.Data.MatrixTransform
{
  /// <summary>
  /// represents transform expression output, e.g. IC50 = -log10(c)
  /// </summary>
  public class TransformOutputVariable
  {
    private readonly string _expression;
    private readonly string _name;
    private readonly bool _isCurrentTransform;

    /// <summary>
    /// The expression comes in as "value" and is exposed through Value; the name is the second
    /// argument.
    /// </summary>
    public TransformOutputVariable(string value, string name, bool isCurrentTransform = false)
    {
      _expression = value;
      _name = name;
      _isCurrentTransform = isCurrentTransform;
    }

    /// <summary>
    /// expression
    /// </summary>
    public string Value
    {
      get { return _expression; }
    }

    /// <summary>
    /// name of the expression
    /// </summary>
    public string Name
    {
      get { return _name;  }
    }

    /// <summary>
    /// is this one of the curves being computed?
    /// </summary>
    public bool IsCurrentTransform
    {
      get { return _isCurrentTransform; }
    }
  }
}
