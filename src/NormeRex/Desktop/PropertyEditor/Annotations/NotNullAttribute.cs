using System;

namespace NormeRex.Desktop.PropertyEditor.Annotations
{
  /// <summary>
  /// Marks a value that is never null (an annotation for code analysis; it checks nothing).
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                  AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
  public sealed class NotNullAttribute : Attribute
  {
  }

  /// <summary>
  /// Marks the method of an INotifyPropertyChanged type that raises PropertyChanged for the property
  /// named by its argument (an annotation for code analysis).
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
  {
    public NotifyPropertyChangedInvocatorAttribute() { }

    public NotifyPropertyChangedInvocatorAttribute(string parameterName)
    {
      ParameterName = parameterName;
    }

    public string ParameterName { get; private set; }
  }
}
