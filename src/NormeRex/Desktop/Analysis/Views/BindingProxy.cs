/*
 * Wraps one arbitrary object in the Data dependency property of a Freezable. Bindings placed on
 * that property can then supply a value from a resource.
 */
using System.Windows;

namespace NormeRex.Desktop.Analysis.Views
{
  public class BindingProxy : Freezable
  {
    public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

    /// <summary>
    /// Freezable requires this override so that cloning and freezing can create new instances.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
      return new BindingProxy();
    }

    public object Data
    {
      get => GetValue(DataProperty);
      set => SetValue(DataProperty, value);
    }
  }
}
