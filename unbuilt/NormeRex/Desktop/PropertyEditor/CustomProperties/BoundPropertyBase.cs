/*
 * Base class for one editable property bound to an XML document. The constructor rejects null
 * inputs and derives the description, default error message and custom-editor flag. Subclasses
 * supply the value type, reading, writing and serialising. They also set HasError and
 * _errorMessageOverride, which the IDataErrorInfo members report for the "Value" column. External
 * validation lets each ValidationInvoked handler name a context and a method. That method is bound
 * and called with the property name, value and document, and validation stops at the first
 * failure.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Annotations;
using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
  internal abstract class BoundPropertyBase : INotifyPropertyChanged, IDataErrorInfo
  {
    protected readonly BindingsCategoryProperty _property;
    private readonly XmlDocument _document;
    private readonly BindingsCategory _category;
    private readonly string _errorMessageBase;
    protected string _errorMessageOverride;
    private IExternalContext _externalContext;

    public event Action<BoundPropertyBase, object> ValueUpdated;
    public event EventHandler<ValidationInvokedEventArgs> ValidationInvoked;
    public event Action<BoundPropertyBase, object> ValueAccepted;
    public event Action<BoundPropertyBase, IExternalContext> ExternalContextChanged;

    protected BoundPropertyBase(BindingsCategoryProperty property, XmlDocument document, BindingsCategory category)
    {
      if (property == null)
      {
        throw new ArgumentNullException("property");
      }
      _property = property;

      if (document == null)
      {
        throw new ArgumentNullException("document");
      }
      _document = document;

      if (category == null)
      {
        throw new ArgumentNullException("category");
      }
      _category = category;

      Description = property.HelpText ?? "";
      // Name reads _property, which is already assigned at this point. For a property named "Port"
      // with no RegExErrorMessage, the message becomes "The provided Port is invalid."
      _errorMessageBase = property.RegExErrorMessage ?? string.Format("The provided {0} is invalid.", Name);

      // Evaluated once in the constructor. Assigning CustomControlSettings later does not change
      // this flag.
      HasCustomClassEditor = !string.IsNullOrEmpty(CustomControlClass);
    }

    public string Name
    {
      get { return _property.Name; }
    }

    public string Description { get; private set; }

    public string Category
    {
      get { return _category.Name; }
    }

    public bool IsCategoryExpanded
    {
      get
      {
        // A non-null override always wins. Otherwise the category counts as expanded unless
        // Expanded was explicitly specified as false: ExpandedSpecified false gives true, and
        // ExpandedSpecified true with Expanded false gives false.
        return IsCategoryExpandedOverride ?? (!_category.ExpandedSpecified || _category.Expanded);
      }
    }

    public bool? IsCategoryExpandedOverride { get; set; }

    public abstract Type PropertyType { get; }

    public abstract string PropertyTypeDescription { get; }

    public abstract object GetValue();

    public abstract void SetValue(object value);

    public abstract string GetValueSerialized();

    public string XPath
    {
      get { return _property.XPath; }
    }

    public bool HasError { get; protected set; }

    public string ErrorMessage
    {
      get
      {
        // A subclass-set override replaces the default message until it is cleared back to null.
        return _errorMessageOverride ?? _errorMessageBase;
      }
    }

    public bool HasCustomClassEditor { get; private set; }

    public string CustomControlAssembly
    {
      get { return _property.CustomControlAssembly; }
    }

    public string CustomControlClass
    {
      get { return _property.CustomControlClass; }
    }

    public string CustomControlSettings
    {
      get { return _property.CustomControlSettings; }
      // Writes through to the bound property object, so the new settings are kept on it.
      set { _property.CustomControlSettings = value; }
    }

    public IExternalContext ExternalContext
    {
      get { return _externalContext; }
      set
      {
        // There is no equality check, so every assignment raises ExternalContextChanged, even one
        // that repeats the current context.
        _externalContext = value;
        RaiseExternalContextChanged(value);
      }
    }

    public int Order
    {
      get { return _property.Order; }
    }

    public string IncludeCondition
    {
      get { return _property.IncludeCondition; }
    }

    public bool IsReadOnly { get; set; }

    protected void RaiseValueUpdated(object value)
    {
      var handler = ValueUpdated;
      if (handler != null)
        handler(this, value);
    }

    protected bool RaiseExternalValidationInvoked(object value, out string errorMessage)
    {
      errorMessage = null;
      bool isValid = true;

      var validationInvokedEventArgs = new ValidationInvokedEventArgs();

      // Taking the invocation list lets each subscriber run separately and be validated right
      // after it. With no subscribers the loop is skipped and the result is valid.
      var externalValidationInvokedHandlers =
        ValidationInvoked == null
        ? Enumerable.Empty<Delegate>()
        : ValidationInvoked
          .GetInvocationList();

      foreach (Delegate handler in externalValidationInvokedHandlers)
      {
        // Allow handlers to fill in arguments object.
        handler.DynamicInvoke(this, validationInvokedEventArgs);

        var externalValidator = 
          CreateExternalValidator(validationInvokedEventArgs.Context, validationInvokedEventArgs.ValidationMethod);
        // When no validator can be built, this handler counts as valid. errorMessage is replaced
        // on each pass and ends up holding the last validator's output.
        isValid = externalValidator != null ? externalValidator(_property.Name, value, _document, out errorMessage) : true;

        // Exit early if external code signaled invalidity
        if (!isValid)
        {
          // Later handlers are not invoked, and the failing validator's message is returned.
          break;
        }
      }

      return isValid;
    }

    protected void RaiseValueAccepted(object value)
    {
      var handler = ValueAccepted;
      if (handler != null)
        handler(this, value);
    }

    protected void RaiseExternalContextChanged(IExternalContext externalContext)
    {
      var handler = ExternalContextChanged;
      if (handler != null)
        handler(this, externalContext);
    }

    private PropertyExternalValidateDelegate CreateExternalValidator(object context, string validationMethodOverride)
    {
      // A method name supplied by a handler takes precedence over the one configured on the
      // property.
      var validationMethod = validationMethodOverride ?? _property.ValidationMethod;

      if (context == null || string.IsNullOrEmpty(validationMethod))
      {
        return null;
      }

      try
      {
        // Binds an instance method of that name on the context object. If no compatible method
        // exists, CreateDelegate throws; the exception is traced below, null is returned, and the
        // caller treats this as valid.
        return Delegate.CreateDelegate(typeof(PropertyExternalValidateDelegate), context, validationMethod) as
               PropertyExternalValidateDelegate;
      }
      catch (Exception e)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("{0}", e));
      }

      return null;
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void RaisePropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public virtual string this[string columnName]
    {
      get
      {
        // Only the "Value" column reports errors; every other column name returns null.
        if (columnName == "Value")
        {
          return HasError ? ErrorMessage : null;
        }
        return null;
      }
    }

    public virtual string Error
    {
      // The object-level error is the same text as the Value column's error.
      get { return this["Value"]; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

  }
}
