using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    /// <summary>
    /// This class represents a &lt;property&gt; definition within a UI XML and is effectively a ViewModel (with some exceptions), allowing you to manipulate how that property is viewed and edited.
    /// </summary>
    internal abstract class BoundPropertyBase<T> : BoundPropertyBase, IBindingSource<T>
    {
        public abstract T Value { get; set; }

        protected BoundPropertyBase(BindingsCategoryProperty property, XmlDocument document,
            BindingsCategory category) : base(property, document, category)
        {
        }

        public string ValuePropertyName => nameof(Value);
    }
    
    /// <summary>
    /// Shared view-model for one property: error state, read-only state, category expansion and the
    /// events that write edited values back.
    /// </summary>
    internal abstract class BoundPropertyBase : IBindingSourceBase, INotifyPropertyChanged, IDataErrorInfo
    {
        protected readonly BindingsCategoryProperty _property;
        private readonly BindingsCategory _category;
        private bool _hasError;
        private readonly string _errorMessageBase;
        protected string _errorMessageOverride;
        private IExternalContext _externalContext;
        private bool _isReadOnlyOverride;

        protected BoundPropertyBase(BindingsCategoryProperty property, XmlDocument document,
            BindingsCategory category)
        {
            _property = property ?? throw new ArgumentNullException(nameof(property));
            // Property, document and category are required; a null mapper core therefore fails
            // here with the name "property".
            Document = document ?? throw new ArgumentNullException(nameof(document));
            _category = category ?? throw new ArgumentNullException(nameof(category));
            Description = property.HelpText ?? "";
            // Without a RegExErrorMessage, e.g. Name "Width" gives "The provided Width is
            // invalid.".
            _errorMessageBase = property.RegExErrorMessage ?? "The provided " + Name + " is invalid.";
            HasCustomClassEditor = !string.IsNullOrEmpty(CustomControlClass);
        }

        /// <summary>
        /// The document the property is bound to.
        /// </summary>
        private XmlDocument Document { get; }

        /// <summary>
        /// The name of the property as described by the UI XML.
        /// </summary>
        public string Name => _property.Name;

        public BindingsCategoryPropertyDisplayNameStyle DisplayNameStyle
        {
            get => _property.DisplayNameStyle;
            set => _property.DisplayNameStyle = value;
        }

        /// <summary>
        /// The description of the property as described by the UI XML.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The name of the category that the property is displayed under.
        /// </summary>
        public string Category => _category.Name;

        public bool IsCategoryExpanded
            => IsCategoryExpandedOverride ?? (_category.ExpandedSpecified == false || _category.Expanded);

        public bool? IsCategoryExpandedOverride { get; set; }

        /// <summary>
        /// The XPath expression that describes the location of the xml node in an XML document.
        /// </summary>
        public string XPath => _property.XPath;

        /// <summary>
        /// True if the value is invalid according to whatever processing is applied on that property.
        /// </summary>
        public bool HasError
        {
            get => _hasError;
            protected set
            {
                // Raised on every set, even when the value is unchanged, so Error and ErrorMessage
                // are re-read by bindings.
                _hasError = value;
                RaisePropertyChanged(nameof(HasError));
                RaisePropertyChanged(nameof(Error));
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// If a validation fails, an error message can be displayed with this.
        /// </summary>
        public string ErrorMessage => _errorMessageOverride ?? _errorMessageBase;

        public bool HasCustomClassEditor { get; }

        public string CustomControlAssembly => _property.CustomControlAssembly;
        public string CustomControlClass => _property.CustomControlClass;

        /// <summary>
        ///     One-way to source from binding for sharing data with the custom
        ///     control.  As it is the local tool settings - not the plug in
        ///     settings, these are not known until runtime.
        /// </summary>
        public string CustomControlSettings
        {
            get => _property.CustomControlSettings;
            set => _property.CustomControlSettings = value;
        }

        public IExternalContext ExternalContext
        {
            get => _externalContext;
            set
            {
                _externalContext = value;
                RaiseExternalContextChanged(value);
            }
        }

        public int Order => _property.Order;

        public string IncludeCondition => _property.IncludeCondition;
        /// <summary>
        /// Either the runtime override or the definition in the XML makes the property read-only.
        /// </summary>
        public bool IsReadOnly => IsReadOnlyOverride || _property.IsReadOnly;

        public bool IsReadOnlyOverride
        {
            get => _isReadOnlyOverride;
            set
            {
                if (_isReadOnlyOverride == value)
                {
                    return;
                }

                _isReadOnlyOverride = value;
                RaisePropertyChanged(nameof(IsReadOnlyOverride));
                RaisePropertyChanged(nameof(IsReadOnly));
            }
        }

        /// <summary>
        /// The property model itself acts as the context.
        /// </summary>
        public object Context => this;

        public string IsReadOnlyPropertyName => nameof(IsReadOnly);

        public event Action<BoundPropertyBase, object> ValueUpdated;

        public abstract Type PropertyType { get; }
        public abstract string PropertyTypeDescription { get; }

        protected void RaiseValueUpdated(object value)
        {
            ValueUpdated?.Invoke(this, value);
        }

        public event EventHandler<ValidationInvokedEventArgs> ValidationInvoked;

        /// <summary>
        /// Each handler may fill in the event args with a validation context and method; they are
        /// checked in order and stop at the first failure.
        /// </summary>
        protected bool RaiseExternalValidationInvoked(object value, out string errorMessage)
        {
            errorMessage = null;
            bool valid = true;
            var validationInvokedEventArgs = new ValidationInvokedEventArgs();
            // The same args object is shared by all handlers, so values set by an earlier handler
            // remain for later ones.
            foreach (Delegate handler in ValidationInvoked?.GetInvocationList() ?? Enumerable.Empty<Delegate>())
            {
                handler.DynamicInvoke(this, validationInvokedEventArgs);
                valid = CreateExternalValidator(validationInvokedEventArgs.Context,
                            validationInvokedEventArgs.ValidationMethod)?.Invoke(
                            _property.Name,
                            value,
                            Document,
                            out errorMessage) ?? true;
                if (!valid)
                {
                    break;
                }
            }

            return valid;
        }

        public event Action<BoundPropertyBase, object> ValueAccepted;

        public abstract object GetValue();
        public abstract void SetValue(object value);

        protected void RaiseValueAccepted(object value)
        {
            ValueAccepted?.Invoke(this, value);
        }

        public event Action<BoundPropertyBase, IExternalContext> ExternalContextChanged;

        protected void RaiseExternalContextChanged(IExternalContext externalContext)
        {
            ExternalContextChanged?.Invoke(this, externalContext);
        }

        public abstract string GetValueSerialized();

        private PropertyExternalValidateDelegate CreateExternalValidator(object context,
            string validationMethodOverride)
        {
            // A method named by a handler takes priority over the ValidationMethod from the XML.
            string validationMethod = validationMethodOverride ?? _property.ValidationMethod;
            if (context == null || string.IsNullOrEmpty(validationMethod))
            {
                return null;
            }

            try
            {
                // The method is looked up by name on the context instance; a missing name or an
                // incompatible signature is traced and treated as having no validator.
                return Delegate.CreateDelegate(
                    typeof(PropertyExternalValidateDelegate),
                    context,
                    validationMethod) as PropertyExternalValidateDelegate;
            }
            catch (Exception e)
            {
                Trace.WriteLine($"{e}");
            }

            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only the "Value" column reports errors; subclasses that bind other names override this.
        /// </summary>
        public virtual string this[string columnName]
            => columnName == "Value" && HasError ? ErrorMessage : null;

        public virtual string Error => this["Value"];
    }
}
