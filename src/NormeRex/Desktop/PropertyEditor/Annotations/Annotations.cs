using System;
// ReSharper disable UnusedMember.Global

// ReSharper disable InconsistentNaming
namespace NormeRex.Desktop.PropertyEditor.Annotations
{

  /// <summary>
  /// Values act as bit flags. UpdatedContent is 2 | 4 = 6, so it also carries the
  /// ModifyExistingContent bit.
  /// </summary>
  public enum CollectionAccessType
  {
    /// <summary>
    ///   Method does not use or modifies content of the collection.
    /// </summary>
    None = 0,

    /// <summary>
    ///   Method only reads content of the collection but does not modify it.
    /// </summary>
    Read = 1,

    /// <summary>
    ///   Method can change content of the collection but does not add new elements.
    /// </summary>
    ModifyExistingContent = 2,

    /// <summary>
    ///   Method can add new elements to the collection.
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4
  }

  /// <summary>
  /// Marker attribute with no state. It can go on methods and parameters.
  /// </summary>
  [AttributeUsage( AttributeTargets.Method | AttributeTargets.Parameter )]
  public sealed class RazorSectionAttribute : Attribute
  {
    public RazorSectionAttribute()
    {
    }
  }

  /// <summary>
  /// Records how the marked member uses a collection. The value is set once in the constructor and
  /// is read-only to callers.
  /// </summary>
  [AttributeUsage( AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property )]
  public sealed class CollectionAccessAttribute : Attribute
  {
    public CollectionAccessAttribute( CollectionAccessType collectionAccessType )
    {
      CollectionAccessType = collectionAccessType;
    }

    /// <summary>
    /// The private setter keeps the value fixed after construction.
    /// </summary>
    public CollectionAccessType CollectionAccessType { get; private set; }
  }

  /// <summary>
  ///   Indicates that method is pure LINQ method, with postponed enumeration (like Enumerable.Select, .Where). This annotation allows inference of
  ///   [InstantHandle] annotation for parameters of delegate type by analyzing LINQ method chains.
  /// </summary>
  [AttributeUsage( AttributeTargets.Method )]
  public sealed class LinqTunnelAttribute : Attribute
  {
    public LinqTunnelAttribute()
    {
    }
  }

  /// <summary>
  ///   Indicates that IEnumerable, passed as parameter, is not enumerated.
  /// </summary>
  [AttributeUsage( AttributeTargets.Parameter )]
  public sealed class NoEnumerationAttribute : Attribute
  {
    public NoEnumerationAttribute()
    {
    }
  }

  /// <summary>
  ///   Indicates that parameter is regular expression pattern.
  /// </summary>
  [AttributeUsage( AttributeTargets.Parameter )]
  public sealed class RegexPatternAttribute : Attribute
  {
    public RegexPatternAttribute()
    {
    }
  }

  /// <summary>
  ///   XAML attribute. Indicates the type that has <c>ItemsSource</c> property and should be treated
  ///   as <c>[ItemsControl]</c>-derived type, to enable inner items <c>[UsedImplicitly]</c> fields
  ///   completion.
  /// </summary>
  /// <remarks>
  ///   Property should have the tree ancestor of the <c>ItemsControl</c> type or
  ///   marked with the <see cref="XamlItemsControlAttribute" /> attribute.
  /// </remarks>
  [AttributeUsage( AttributeTargets.Class )]
  public sealed class XamlItemsControlAttribute : Attribute
  {
    public XamlItemsControlAttribute()
    {
    }
  }

  /// <summary>
  ///   XAML attribute. Indicates the property of some <c>[ItemsControl]</c>-derived type, that
  ///   is used to bind items to XAML. Such properties will be treated as <c>[ItemNotNull]</c>.
  /// </summary>
  /// <example>
  ///   <code>
  /// [XamlItemsControl]
  /// public class CustomItemsControl : ItemsControl
  /// {
  ///     // Raw UI item from xaml markup
  ///     // can be marked as [UsedImplicitly]
  ///     public class CustomItem { }
  ///
  ///     // Indicate 'Primary' -- property of the bound model element.
  ///     [ItemBindingOfItemsControl]
  ///     public object Primary { get; set; }
  ///
  ///     // Item element property
  ///     // hasn't to be marked as [UsedImplicitly]
  ///     public string DisplayMemberPath { get; set; }
  /// }
  ///
  /// &lt;local:CustomItemsControl ItemsSource="{Binding Path=Primary}" 
  ///                          DisplayMemberPath="Name"&gt;
  ///     &lt;local:CustomItemsControl.ItemTemplate&gt;
  ///         &lt;DataTemplate&gt;
  ///            &lt;StackPanel Orientation="Horizontal"&gt;
  ///               &lt;TextBlock Text="Name:" /&gt;
  ///               &lt;!-- 
  ///               'DisplayMemberPath' value will be inspected automatically
  ///               despite it is defined in other class.
  ///               --&gt;
  ///               &lt;TextBlock Text="{Binding Name}" /&gt;
  ///               &lt;!-- 
  ///               'CustomItem' class is the custom ItemSource class
  ///               from example above, so Resharper will provide the 
  ///               completion for 'Tag' and 'ItemInfo' properties.
  ///               --&gt;
  ///               &lt;TextBlock Text="{Binding Tag.ItemInfo}" /&gt;
  ///            &lt;/StackPanel&gt;
  ///         &lt;/DataTemplate&gt;
  ///     &lt;/local:CustomItemsControl.ItemTemplate&gt;
  /// &lt;/local:CustomItemsControl&gt;
  /// </code>
  /// </example>
  [AttributeUsage( AttributeTargets.Property )]
  public sealed class XamlItemBindingOfItemsControlAttribute : Attribute
  {
    public XamlItemBindingOfItemsControlAttribute()
    {
    }
  }

  /// <summary>
  /// AllowMultiple lets one class declare several tag name and control type pairs.
  /// </summary>
  [AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
  public sealed class AspChildControlTypeAttribute : Attribute
  {
    /// <summary>
    /// Both values are stored as given. Nothing is checked for null.
    /// </summary>
    public AspChildControlTypeAttribute( string tagName, Type controlType )
    {
      TagName = tagName;
      ControlType = controlType;
    }

    public string TagName { get; private set; }
    public Type ControlType { get; private set; }
  }

  [AttributeUsage( AttributeTargets.Method | AttributeTargets.Property )]
  public sealed class AspDataFieldAttribute : Attribute
  {
    public AspDataFieldAttribute()
    {
    }
  }

  [AttributeUsage( AttributeTargets.Method | AttributeTargets.Property )]
  public sealed class AspDataFieldsAttribute : Attribute
  {
    public AspDataFieldsAttribute()
    {
    }
  }

  [AttributeUsage( AttributeTargets.Property )]
  public sealed class AspMethodPropertyAttribute : Attribute
  {
    public AspMethodPropertyAttribute()
    {
    }
  }

  /// <summary>
  /// Can be repeated on a class, once per required attribute name.
  /// </summary>
  [AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
  public sealed class AspRequiredAttributeAttribute : Attribute
  {
    /// <summary>
    /// The NotNull mark is only an annotation. A null value is stored unchanged.
    /// </summary>
    public AspRequiredAttributeAttribute( [NotNull] string attribute )
    {
      Attribute = attribute;
    }

    public string Attribute { get; private set; }
  }

  /// <summary>
  /// Stores a single flag that is fixed at construction.
  /// </summary>
  [AttributeUsage( AttributeTargets.Property )]
  public sealed class AspTypePropertyAttribute : Attribute
  {
    public AspTypePropertyAttribute( bool createConstructorReferences )
    {
      CreateConstructorReferences = createConstructorReferences;
    }

    public bool CreateConstructorReferences { get; private set; }
  }

  /// <summary>
  /// Assembly-level and repeatable. Each instance pairs one type name with one field name.
  /// </summary>
  [AttributeUsage( AttributeTargets.Assembly, AllowMultiple = true )]
  public sealed class RazorInjectionAttribute : Attribute
  {
    public RazorInjectionAttribute( string type, string fieldName )
    {
      Type = type;
      FieldName = fieldName;
    }

    public string Type { get; private set; }
    public string FieldName { get; private set; }
  }

  [AttributeUsage( AttributeTargets.Method )]
  public sealed class RazorHelperCommonAttribute : Attribute
  {
    public RazorHelperCommonAttribute()
    {
    }
  }

  [AttributeUsage( AttributeTargets.Property )]
  public sealed class RazorLayoutAttribute : Attribute
  {
    public RazorLayoutAttribute()
    {
    }
  }

  [AttributeUsage( AttributeTargets.Method )]
  public sealed class RazorWriteLiteralMethodAttribute : Attribute
  {
    public RazorWriteLiteralMethodAttribute()
    {
    }
  }

  [AttributeUsage( AttributeTargets.Method )]
  public sealed class RazorWriteMethodAttribute : Attribute
  {
    public RazorWriteMethodAttribute()
    {
    }
  }

  [AttributeUsage( AttributeTargets.Parameter )]
  public sealed class RazorWriteMethodParameterAttribute : Attribute
  {
    public RazorWriteMethodParameterAttribute()
    {
    }
  }

  /// <summary>
  ///   Marks the method as the assertion method.
  ///   In other words this attribute tells the resharper analyzer 
  ///   that the method does check some assertion (e.g. input assertion).
  /// </summary>
  [AttributeUsage( AttributeTargets.Method )]
  public sealed class AssertionMethodAttribute : Attribute
  {
    public AssertionMethodAttribute()
    {
    }
  }

  /// <summary>
  ///   <para>Describes the condition the marked parameter should fit.</para>
  ///   <item>
  ///     <see cref="AssertionConditionType.IS_TRUE" />
  ///   </item>
  ///   <item>
  ///     <see cref="AssertionConditionType.IS_FALSE" />
  ///   </item>
  ///   <item>
  ///     <see cref="AssertionConditionType.IS_NULL" />
  ///   </item>
  ///   <item>
  ///     <see cref="AssertionConditionType.IS_NOT_NULL" /></item>
  /// </summary>
  [AttributeUsage( AttributeTargets.Parameter )]
  public sealed class AssertionConditionAttribute : Attribute
  {
    /// <summary>
    /// The condition is set once and exposed read-only.
    /// </summary>
    public AssertionConditionAttribute( AssertionConditionType conditionType )
    {
      ConditionType = conditionType;
    }

    /// <summary>
    ///   Gets the condition type.
    /// </summary>
    public AssertionConditionType ConditionType { get; private set; }
  }
  /// <summary>
  /// Kept for existing uses. The compiler warns wherever it is applied, and the message names the
  /// replacement annotation.
  /// </summary>
  [AttributeUsage( AttributeTargets.Method )]
  [Obsolete( "Use [ContractAnnotation('=> halt')] instead" )]
  public sealed class TerminatesProgramAttribute : Attribute
  {
    public TerminatesProgramAttribute()
    {
    }
  }

  /// <summary>
  /// AttributeTargets.All lets it go on any code element.
  /// </summary>
  [AttributeUsage( AttributeTargets.All )]
  public sealed class NoReorder : Attribute
  {
    public NoReorder()
    {
    }
  }
}
