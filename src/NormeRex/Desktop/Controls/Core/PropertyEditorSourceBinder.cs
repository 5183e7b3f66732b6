/*
 * Keeps an XML source document and a parsed bindings description in step with a list of bound
 * properties shown in a property grid. UpdateSource normalizes incoming XML by re-saving it
 * indented, ignores unchanged text, and reloads the shared SourceDocument. UpdateBindings
 * deserializes a Bindings object; either update can rebuild the properties, which needs both a
 * loaded document and bindings. A rebuild detaches old properties, creates new ones per category
 * through a factory, pushes context and read-only flags, and re-evaluates include conditions.
 * GetSourceObject exposes only properties whose condition last held, and an accepted edit
 * re-serializes the document and raises DocumentUpdated.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.PlugIns.PropertyGrid;

#endregion

namespace NormeRex.Desktop.Controls.Core;

internal class PropertyEditorSourceBinder
{
    /// <summary>
    /// Null until UpdateBindings deserializes successfully; while null, RegeneratePropertyGrid does
    /// nothing.
    /// </summary>
    private Bindings? _bindings;
    /// <summary>
    /// Last bindings text received, compared case-insensitively so a repeated update is skipped.
    /// </summary>
    private string? _bindingsDocumentContent;
    private IExternalContext? _externalContext;
    private bool _isReadOnly;
    private readonly List<BoundPropertyBase> _properties = new();
    /// <summary>
    /// Last include-condition result per property; GetSourceObject keeps only entries whose value
    /// is true.
    /// </summary>
    private readonly Dictionary<BoundPropertyBase, bool> _validatedProperties = new();
    /// <summary>
    /// One instance for the binder's lifetime, reloaded in place by LoadXml; this same object is
    /// handed to every factory and condition evaluator.
    /// </summary>
    private XmlDocument SourceDocument { get; } = new();

    private GenericPropertyProviderObject? SourceObject { get; set; }
    /// <summary>
    /// Formatted text of the current source, used to detect unchanged input and replaced after each
    /// accepted edit.
    /// </summary>
    private string? DocumentContent { get; set; }

    public IExternalContext? ExternalContext
    {
        get => _externalContext;
        set
        {
            _externalContext = value;
            SetPropertiesExternalContext();
        }
    }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set
        {
            _isReadOnly = value;
            SetPropertiesIsReadOnly();
        }
    }

    public event Action<PropertyEditorSourceBinder, string?>? DocumentUpdated;

    public event Action<PropertyEditorSourceBinder, BoundPropertyBase>? PropertyChanged;

    public GenericPropertyProviderObject GetSourceObject()
    {
        // Properties that failed their include condition stay in _properties but are left out of
        // the grid object.
        var propertiesToDisplay = _validatedProperties.Where(p => p.Value).Select(p => p.Key).ToList();
        // Runs before SourceObject is replaced so each property inherits its category's expanded
        // state from the previous object; after a rebuild SourceObject is null and nothing carries
        // over.
        ProcessRuntimeCategoryStates(propertiesToDisplay, SourceObject);
        SourceObject = new GenericPropertyProviderObject(propertiesToDisplay);
        return SourceObject;
    }

    public BoundPropertyBase? GetProperty(string name)
    {
        // Exact, case-sensitive match over all built properties, including hidden ones; null if
        // none.
        return _properties.FirstOrDefault(p => p.Name == name);
    }

    private void ProcessRuntimeCategoryStates(List<BoundPropertyBase> propertiesToDisplay, GenericPropertyProviderObject? currentGenericObject)
    {
        if (SourceObject == null)
        {
            return;
        }

        foreach (var value in propertiesToDisplay)
        {
            value.IsCategoryExpandedOverride = currentGenericObject!.GetCategoryIsExpanded(value.Category);
        }
    }

    public bool UpdateSource(string xml, bool silentMode = false)
    {
        try
        {
            // Any exception is logged and reported as false instead of propagating.
            return UpdateSourceUnsafe(xml, silentMode);
        }
        catch (Exception e)
        {
            Logger.Error("Failed to update the source document.", e);
            return false;
        }
    }

    private bool UpdateSourceUnsafe(string xml, bool silentMode = false)
    {
        // Normalizing first makes inputs that differ only in indentation between elements compare
        // equal at the check below.
        xml = ReformatXml(xml);

        // Invalid XML comes back as null from ReformatXml and is rejected here.
        if (string.IsNullOrEmpty(xml))
        {
            return false;
        }

        if (string.Equals(DocumentContent, xml))
        {
            return false;
        }

        DocumentContent = xml;

        if (!LoadSourceDocumentFromContent())
        {
            return false;
        }

        // Silent mode reloads the document but keeps the current property set.
        if (!silentMode)
        {
            RegeneratePropertyGrid();
        }

        return true;
    }

    /// <summary>
    /// Blank input is returned as is, unparsable XML is logged and becomes null, and anything else
    /// comes back indented.
    /// </summary>
    private string? ReformatXml(string content)
    {
        if (string.IsNullOrWhiteSpace(content))
        {
            return content;
        }

        // ReSharper disable once CatchAllClause
        try
        {
            return FormatXmlDocument(content);
        }
        catch (Exception e)
        {
            Logger.Error("The specified content is not a valid XML.", e);
            return null;
        }
    }

    /// <summary>
    /// Returns true only for new, non-empty text that deserializes; null, case-insensitively equal
    /// or empty text returns false. Empty text is still stored, so resending the earlier bindings
    /// afterwards counts as a change.
    /// </summary>
    public bool UpdateBindings(string? bindingsDocumentContent)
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

        using var reader = new StringReader(bindingsDocumentContent);

        try
        {
            var serializer = new XmlSerializer(typeof(Bindings));
            var newObject = (Bindings) serializer.Deserialize(reader);
            _bindings = newObject;
            // The document is reloaded from stored content before rebuilding; with no source yet,
            // the load is skipped and the rebuild stops at its empty-document check.
            LoadSourceDocumentFromContent();
            RegeneratePropertyGrid();
            return true;
        }
        // ReSharper disable once CatchAllClause
        catch (Exception)
        {
            // On failure the previous _bindings stays in use.
            return false;
        }
    }

    private bool LoadSourceDocumentFromContent()
    {
        if (string.IsNullOrEmpty(DocumentContent))
        {
            return false;
        }

        SourceDocument.LoadXml(DocumentContent);
        return true;
    }

    private void RegeneratePropertyGrid()
    {
        // Clearing happens before the category check, so bindings with no categories leave the
        // grid with no properties.
        if (SourceDocument == null || SourceDocument.ChildNodes.Count == 0 || _bindings == null)
        {
            return;
        }

        ClearBoundProperties();

        if (_bindings.Categories?.Any() != true)
        {
            return;
        }

        InitializeProperties();
        // Context and read-only are pushed after creation because their setters only reach
        // properties already in _properties.
        SetPropertiesExternalContext();
        SetPropertiesIsReadOnly();
        // clearCache gives every new property a fresh condition entry.
        GetConditionalPropertiesHaveChanges(true);
    }

    private void ClearBoundProperties()
    {
        // Clear subscribers.
        foreach (var property in _properties)
        {
            // Detaching stops discarded properties from raising events into this binder.
            property.ValueUpdated -= OnPropertyValueUpdated;
            property.ValidationInvoked -= OnPropertyValidationInvoked;
            property.ValueAccepted -= OnPropertyValueAccepted;
        }

        // Clear properties
        SourceObject = null;
        _properties.Clear();
    }

    private void InitializeProperties()
    {
        foreach (var boundProperty in BuildBoundProperties())
        {
            boundProperty.ValueUpdated += OnPropertyValueUpdated;
            boundProperty.ValidationInvoked += OnPropertyValidationInvoked;
            boundProperty.ValueAccepted += OnPropertyValueAccepted;

            _properties.Add(boundProperty);
        }
    }

    private IEnumerable<BoundPropertyBase> BuildBoundProperties()
    {
        // Lazily yields; properties the factory returns null for are skipped, so fewer may be
        // built than the bindings declare.
        var factory = GetBoundPropertyFactory();

        foreach (var category in _bindings.Categories)
        {
            foreach (var property in category.Property)
            {
                var boundProperty = factory.Create(property, category);

                if (boundProperty == null)
                {
                    continue;
                }

                yield return boundProperty;
            }
        }
    }

    private BoundPropertyFactory GetBoundPropertyFactory()
    {
        return new BoundPropertyFactory(_bindings, SourceDocument);
    }

    private void SetPropertiesIsReadOnly()
    {
        _properties.ForEach(p =>
        {
            p.IsReadOnlyOverride = _isReadOnly;
        });
    }

    private void SetPropertiesExternalContext()
    {
        _properties.ForEach(p => { p.ExternalContext = _externalContext; });
    }

    private void OnPropertyValidationInvoked(object sender, ValidationInvokedEventArgs args)
    {
        // Supplies the current external context to each validation request.
        args.Context = ExternalContext;
    }

    private void OnPropertyValueAccepted(BoundPropertyBase sender, object value)
    {
        // Stores the re-serialized document, so a later UpdateSource with this same text is
        // treated as unchanged.
        DocumentContent = FormatXmlDocument(SourceDocument);
        DocumentUpdated?.Invoke(this, DocumentContent);
    }

    private static string FormatXmlDocument(string xml)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        return FormatXmlDocument(document);
    }

    private static string FormatXmlDocument(XmlDocument doc)
    {
        var settings = new XmlWriterSettings
        {
            // Only cosmetic formatting.
            NamespaceHandling = NamespaceHandling.OmitDuplicates,
            Indent = true,
            ConformanceLevel = ConformanceLevel.Document
        };

        // The writer is declared last, so it is disposed first.
        using var streamMemory = new MemoryStream();
        using var streamReader = new StreamReader(streamMemory, System.Text.Encoding.UTF8);
        using var writer = XmlWriter.Create(streamMemory, settings);

        doc.Save(writer);

        // Flushing pushes buffered output into the stream before it is rewound and read back as
        // UTF-8.
        writer.Flush();
        streamMemory.Seek(0, SeekOrigin.Begin);
        return streamReader.ReadToEnd();
    }

    private void OnPropertyValueUpdated(BoundPropertyBase sender, object value)
    {
        // Only forwards the change; unlike an accepted value, it does not re-serialize the
        // document.
        PropertyChanged?.Invoke(this, sender);
    }

    /// <summary>
    /// Evaluates each property's include condition and stores the result. Returns true when the
    /// cache was cleared or any property is new or flipped; after the first change, comparisons
    /// stop but results are still stored. Example: A true to true and B false to true returns true.
    /// </summary>
    public bool GetConditionalPropertiesHaveChanges(bool clearCache = false)
    {
        var changed = false;

        if (clearCache)
        {
            _validatedProperties.Clear();
            changed = true;
        }

        using var evaluator = GetIncludeConditionEvaluator();

        foreach (var property in _properties)
        {
            var conditionResult = evaluator.Evaluate(property.IncludeCondition);

            if (!changed)
            {
                changed = !_validatedProperties.ContainsKey(property) || !(_validatedProperties[property] == conditionResult);
            }

            _validatedProperties[property] = conditionResult;
        }

        return changed;
    }

    private IncludeConditionEvaluator GetIncludeConditionEvaluator()
    {
        return new IncludeConditionEvaluator(ExternalContext, SourceDocument, _bindings);
    }
}
