/*
 * Keeps a set of editable properties in step with an XML source document, using a bindings
 * description that is supplied separately. UpdateSource and UpdateBindings each store their input.
 * Once both a parsed document and deserialized bindings exist, RegeneratePropertyGrid builds one
 * bound property per binding entry, wires its events and caches whether its include condition
 * holds. GetSourceObject then exposes only the properties whose condition held. When a property
 * accepts an edit, the shared document is reserialized and announced through DocumentUpdated, and
 * ExternalContext and IsReadOnly are pushed onto every current property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using NormeRex.Common;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.PropertyEditor.Core
{
	/// <summary>
	/// Ensures synchronization of custom properties with source xml and property editor
	/// and controls their lifetime
	/// </summary>
	class PropertyEditorSourceBinder
	{
		/// <summary>
		/// Parsed source that every bound property reads and writes; it is replaced only after new
		/// content loads without error.
		/// </summary>
		private XmlDocument _sourceDocument;
		private Bindings _bindings;
		/// <summary>
		/// Last source text seen, kept in its reformatted form so that an update with the same
		/// content is ignored; it is also refreshed after edits.
		/// </summary>
		private string _documentContent;
		private string _bindingsDocumentContent;
		/// <summary>
		/// Object last returned by GetSourceObject; its category expansion states seed the next
		/// one, and it is reset on regeneration.
		/// </summary>
		private GenericPropertyProviderObject _currentGenericObject;

		/// <summary>
		/// Properties of the current grid, rebuilt from scratch on every regeneration.
		/// </summary>
		private readonly List<BoundPropertyBase> _properties = new List<BoundPropertyBase>();

		// caches conditional properties validation results
		private readonly Dictionary<BoundPropertyBase, bool> _validatedProperties = new Dictionary<BoundPropertyBase, bool>();

		private IExternalContext _externalContext;
		public IExternalContext ExternalContext 
        { 
            get
            {
				return _externalContext;
			}
			// Setting the context pushes it onto every existing property; properties built later
			// receive it during regeneration.
			set
			{
				_externalContext = value;

				SetPropertiesExternalContext();
            }                
        }


		private bool _isReadOnly;
        public Boolean IsReadOnly 
        { 
            get
            {
				return _isReadOnly;
			}
			// Applied at once to the existing properties and again to each rebuilt set.
			set
			{
                _isReadOnly = value;

				SetPropertiesIsReadOnly();
            }
        }

        private void SetPropertiesIsReadOnly()
		{
			_properties.ForEach(p => p.IsReadOnly = _isReadOnly);
		}

		private void SetPropertiesExternalContext()
        {
			_properties.ForEach(p => p.ExternalContext = _externalContext);
        }

        public PropertyEditorSourceBinder()
		{
		}
	
		public event Action<PropertyEditorSourceBinder, string> DocumentLoaded;
		public event Action<PropertyEditorSourceBinder, string> DocumentUpdated;
		public event Action<PropertyEditorSourceBinder, BoundPropertyBase> PropertyChanged;

        /// <summary>
        /// Only properties cached as included appear. GetConditionalPropertiesHaveChanges fills
        /// that cache, and regeneration calls it.
        /// </summary>
        public GenericPropertyProviderObject GetSourceObject()
		{
			List<BoundPropertyBase> propertiesToDisplay = this._validatedProperties.Where(p => p.Value)
				.Select(p => p.Key).ToList();

			// decide which categories are expanded
			ProcessRuntimeCategoryStates(propertiesToDisplay, this._currentGenericObject);

			this._currentGenericObject = new GenericPropertyProviderObject(propertiesToDisplay);

			return this._currentGenericObject;
		}

		/// <summary>
		/// Copies each displayed property's category expansion state from the previous display
		/// object, so categories stay open or closed across refreshes. Right after regeneration
		/// there is no previous object, so nothing is copied.
		/// </summary>
		private void ProcessRuntimeCategoryStates(List<BoundPropertyBase> propertiesToDisplay,
			GenericPropertyProviderObject currentGenericObject)
		{
			if (this._currentGenericObject == null)
			{
				return;
			}

			foreach (var property in propertiesToDisplay)
			{
				property.IsCategoryExpandedOverride = currentGenericObject.GetCategoryIsExpanded(property.Category);
			}
		}

        /// <summary>
        /// Returns true when new content parsed and became the source document; the grid is rebuilt
        /// only if bindings are also present. Null, unchanged, empty or unparseable content returns
        /// false.
        /// </summary>
        public bool UpdateSource(string documentContent)
        {
			if(documentContent == null)
            {
				return false;
            }

			// format document string before any operations (readable xml)
			try
			{
				var formatterXmlDocument = new XmlDocument();
				// Disables resolution of external resources such as DTDs while parsing.
				formatterXmlDocument.XmlResolver = null;
				formatterXmlDocument.LoadXml(documentContent);

				// Normalising the layout here makes the comparison below ignore differences in
				// indentation against the stored, already formatted content. If parsing fails, the
				// raw text is kept and fails again at the load below.
				documentContent = FormatXmlDocument(formatterXmlDocument);
			}
			catch (Exception)
			{
			}

            // The comparison is case-sensitive, so content differing only in letter case is
            // reloaded.
            if (StringComparer.Ordinal.Equals(this._documentContent, documentContent))
            {
				return false;
			}

            // Stored before parsing, so resubmitting the same unparseable text returns false at
            // the comparison without another parse attempt.
            _documentContent = documentContent;

			if (string.IsNullOrEmpty(_documentContent))
			{
				return false;
			}

			var sr = new StringReader(_documentContent);
			try
			{
				var newDocument = new XmlDocument();
				newDocument.XmlResolver = null;
				// A failed load leaves the previous _sourceDocument and its properties in place.
				newDocument.Load(sr);
                _sourceDocument = newDocument;

				this.RegeneratePropertyGrid();

				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				sr.Close();
			}
		}

		/// <summary>
		/// Bindings text is compared ignoring case, so a description differing only in letter case
		/// counts as unchanged. As in UpdateSource, the text is recorded before it is deserialized.
		/// </summary>
		public bool UpdateBindings(string bindingsDocumentContent)
        {
			if (bindingsDocumentContent == null)
			{
				return false;
			}

			if (StringComparer.InvariantCultureIgnoreCase.Equals(_bindingsDocumentContent, bindingsDocumentContent))
            {
				return false;
            }

			_bindingsDocumentContent = bindingsDocumentContent;

			if (string.IsNullOrEmpty(_bindingsDocumentContent))
			{
				return false;
			}

			var bindingsReader = new StringReader(bindingsDocumentContent);
			try
			{
				var bindingsSerializer = new XmlSerializer(typeof(Bindings));
				// A deserialization failure keeps the previous bindings and returns false.
				var newBindings = (Bindings)bindingsSerializer.Deserialize(bindingsReader);
                _bindings = newBindings;

				this.RegeneratePropertyGrid();

				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				bindingsReader.Close();
			}
		}

        /// <summary>
        /// Runs whenever either input changes but does nothing until both exist, so whichever input
        /// arrives second triggers the first build.
        /// </summary>
        private void RegeneratePropertyGrid()
		{
			// check if source is valid
			if (_sourceDocument == null || _bindings == null)
			{
				return;
			}

			// unsubscribe event handlers from old properties
			foreach (var property in _properties)
			{
				// Detaching the old properties stops edits on discarded instances from reaching
				// this binder's events.
				property.ValueUpdated -= this.OnPropertyValueUpdated;
				property.ValidationInvoked -= this.OnPropertyValidationInvoked;
				property.ValueAccepted -= this.OnPropertyValueAccepted;
			}

			// reset current generic object (all current categories will be collapsed on bind)
			this._currentGenericObject = null;

			this._properties.Clear();

			if (_bindings.Categories != null)
			{
				foreach (var category in _bindings.Categories)
				{
					foreach (var property in category.Property)
					{
						// Entries whose location cannot be resolved come back null and are left
						// out of the grid.
						var boundPropertyProvider = BuildBoundProperty(property, _bindings, _sourceDocument, category);

						if (boundPropertyProvider != null)
						{
							boundPropertyProvider.ValueUpdated += this.OnPropertyValueUpdated;
							boundPropertyProvider.ValidationInvoked += this.OnPropertyValidationInvoked;
							boundPropertyProvider.ValueAccepted += this.OnPropertyValueAccepted;

							this._properties.Add(boundPropertyProvider);
						}
					}
				} 

				// New instances need the current context and read-only flag applied again.
				SetPropertiesExternalContext();
				SetPropertiesIsReadOnly();
			}


			// generate a new initial state
			this.GetConditionalPropertiesHaveChanges(true);

			// GetCurrentDocumentContent reserializes the document and raises DocumentUpdated
			// itself, so a load raises DocumentUpdated before DocumentLoaded.
			this.DocumentLoaded?.Invoke(this, GetCurrentDocumentContent());
		}

		private void OnPropertyValidationInvoked(object sender, ValidationInvokedEventArgs args)
        {
			// Hands the binder's current context to a property's validation through the event
			// arguments.
			args.Context = ExternalContext;
        }

		private void OnPropertyValueAccepted(BoundPropertyBase sender, object value)
		{
			// need to update document xml (without notifying about property changes), but raise notification for document updated
			this._documentContent = GetCurrentDocumentContent();
			this.DocumentUpdated?.Invoke(this, this._documentContent);
		}

		private string GetCurrentDocumentContent()
        {
			// need to update document xml (without notifying about property changes), but raise notification for document updated
			this._documentContent = FormatXmlDocument(this._sourceDocument);
			this.DocumentUpdated?.Invoke(this, this._documentContent);

			return this._documentContent;
		}

		/// <summary>
		/// Serializes with indentation and without duplicate namespace declarations. Incoming text
		/// is normalised and outgoing content produced the same way, so both share one layout.
		/// </summary>
		private static string FormatXmlDocument(XmlDocument sourceDocument)
		{		
			using (var sw = new StringWriter())
			using (var writer = XmlWriter.Create(sw, new XmlWriterSettings { NamespaceHandling = NamespaceHandling.OmitDuplicates, Indent = true, ConformanceLevel = ConformanceLevel.Document }))
			{
				sourceDocument.Save(writer);
				return sw.ToString();
			}
		}

		private void OnPropertyValueUpdated(BoundPropertyBase sender, object value)
        {
			// Forwards the change of a single property, whereas DocumentUpdated carries the whole
			// document.
			this.PropertyChanged?.Invoke(this, sender);
        }

		private BoundPropertyBase BuildBoundProperty(BindingsCategoryProperty property, Bindings bindings, XmlDocument xDocument, BindingsCategory category)
		{
			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			if (bindings == null)
			{
				throw new ArgumentNullException("bindings");
			}

			if (xDocument == null)
			{
				throw new ArgumentNullException("xDocument");
			}

			var xPaths = property.XPath.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			if (xPaths.Length == 1)
			{
				return this.BuildSingleProperty(category, property, bindings, xDocument);
			}
			else
			{
				var propertyTypes = string.IsNullOrEmpty(property.Types) 
					? new[] { "" } 
					: property.Types.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

				var parsedPropertyTypes = propertyTypes.Select(strType =>
				{
					BindingsCategoryPropertyType type;
					return Enum.TryParse(strType, out type) ? type : BindingsCategoryPropertyType.String;
				}).ToList();

				var propsTypeProps = xPaths.Select((path, i) => new BindingsCategoryProperty()
				{
					XPath = path,
					TypeSpecified = true,
					Type = parsedPropertyTypes.Count > i ? parsedPropertyTypes[i] : BindingsCategoryPropertyType.String
				});

				return new MultiBoundProperty(propsTypeProps.Select(p => this.BuildSingleProperty(category, p, bindings, xDocument)), property, xDocument, category);
			}
		}

		public BoundPropertyBase BuildSingleProperty(BindingsCategory category, BindingsCategoryProperty property, Bindings bindings, XmlDocument xDocument)
		{
			// An unspecified type is treated as String, and the binding object itself is changed
			// to record that.
			if (!property.TypeSpecified)
            {
				property.Type = BindingsCategoryPropertyType.String;
            }

			switch (property.Type)
			{
				case BindingsCategoryPropertyType.Boolean:
					var booleanValueProvider = PropertyMapperCore<bool>.Create(property, bindings, xDocument);
					if (booleanValueProvider == null)
					{
						return null;
					}

					return new BooleanBoundProperty(booleanValueProvider, category);
				case BindingsCategoryPropertyType.Brush:
					var brushProvider = PropertyMapperCore<System.Windows.Media.Color>.Create(property, bindings, xDocument);
					if (brushProvider == null)
					{
						return null;
					}

					return new BrushBoundProperty(brushProvider, category);
				case BindingsCategoryPropertyType.Double:
					var doubleValueProvider = PropertyMapperCore<double>.Create(property, bindings, xDocument);
					if (doubleValueProvider == null)
					{
						return null;
					}

					return new DoubleBoundProperty(doubleValueProvider, category);
				case BindingsCategoryPropertyType.Int32:
					var integerValueProvider = PropertyMapperCore<int>.Create(property, bindings, xDocument);
					if (integerValueProvider == null)
					{
						return null;
					}

					return new IntegerBoundProperty(integerValueProvider, category);
				case BindingsCategoryPropertyType.SingleSelection:
					var singleSelectionValueProvider = PropertyMapperCore<string>.Create(property, bindings, xDocument);
					if (singleSelectionValueProvider == null)
					{
						return null;
					}

					// Selection options are matched by SelectionId; with no match, the property
					// receives null options.
					var singleSelectionProviders = bindings.Selections.FirstOrDefault(bs => bs.Id == property.SelectionId);

					return new SingleSelectionBoundProperty(singleSelectionValueProvider, category, singleSelectionProviders);
				case BindingsCategoryPropertyType.MultiSelection:
					var multiSelectionValueProvider = PropertyMapperCore<string>.Create(property, bindings, xDocument);
					if (multiSelectionValueProvider == null)
					{
						return null;
					}

					var multiSelectionProviders = bindings.Selections.FirstOrDefault(bs => bs.Id == property.SelectionId);

					return new MultiSelectionBoundProperty(multiSelectionValueProvider, category, multiSelectionProviders);
				case BindingsCategoryPropertyType.String:
					var stringValueProvider = PropertyMapperCore<string>.Create(property, bindings, xDocument);
					if (stringValueProvider == null)
					{
						return null;
					}

					return new StringBoundProperty(stringValueProvider, category);
				case BindingsCategoryPropertyType.MultilineString:
					var multilineStringValueProvider = PropertyMapperCore<string>.Create(property, bindings, xDocument);
					if (multilineStringValueProvider == null)
					{
						return null;
					}

					return new MultilineStringBoundProperty(multilineStringValueProvider, category);
				case BindingsCategoryPropertyType.Xml:
					var xmlValueProvider = PropertyMapperCore<string>.Create(property, bindings, xDocument);
					if (xmlValueProvider == null)
					{
						return null;
					}

					return new XmlBoundProperty(xmlValueProvider, category);
				case BindingsCategoryPropertyType.OuterXml:
					var outerXmlValueProvider = PropertyMapperCore<string>.Create(property, bindings, xDocument);
					if (outerXmlValueProvider == null)
					{
						return null;
					}

					return new OuterXmlBoundProperty(outerXmlValueProvider, category);
				// An unknown type produces no property, the same as an unresolved location.
				default:
					return null;
			}
		}

        public BoundPropertyBase GetProperty(string name)
		{
			// The first match wins if names repeat; null is returned when no property has the
			// name.
			return _properties.FirstOrDefault(p => p.Name == name);
		}

		/// <summary>
		/// Evaluates every property's include condition against the current document and stores the
		/// results. Returns true when any result differs from the cache or a property is new to it;
		/// with clearCache the cache is emptied first and the result is always true. Example: with
		/// a cache of A=true and B=false, B now evaluating true returns true and leaves A=true,
		/// B=true.
		/// </summary>
		public bool GetConditionalPropertiesHaveChanges(bool clearCache = false)
		{
			var hasChanges = false;
			if (clearCache)
			{
				this._validatedProperties.Clear();
				hasChanges = true;
			}

			var validatedProperties = _validatedProperties;
			XPathNavigator navigator = _sourceDocument.CreateNavigator();
			XmlNamespaceManager namespaceManager = this.CreateNamespaceManager();

			foreach (var property in _properties)
			{
				var valid = ValidateCondition(property.IncludeCondition, navigator, namespaceManager);

				if (hasChanges == false)
				{
					// Once a change is found, later properties are no longer compared, but their
					// results are still stored.
					hasChanges = (!validatedProperties.ContainsKey(property) || !(validatedProperties[property] == valid));
				}

				validatedProperties[property] = valid;
			}

			return hasChanges;
		}

		private XmlNamespaceManager CreateNamespaceManager()
		{
			// Uses the document's name table and the bindings' prefixes, so include conditions can
			// use the same prefixed names as the bound paths.
			var result = new XmlNamespaceManager(_sourceDocument.NameTable);
			var namespaces = _bindings.Namespaces;

			if (namespaces?.Namespace != null)
			{
				foreach (var @namespace in namespaces.Namespace)
				{
					result.AddNamespace(@namespace.Prefix, @namespace.Uri);
				}
			}

			return result;
		}

		private bool ValidateCondition(string includeCondition, XPathNavigator navigator, XmlNamespaceManager namespaceManager)
		{
			// Conditions are evaluated relative to the bindings' XPath root.
			var evaluator = new XPathConditionEvaluator(navigator, namespaceManager, _bindings.XPathRoot);
			return evaluator.Evaluate(includeCondition);
		}
	}
}
