/*
 * Provides reflection helpers for model objects: deep copies, property comparison, change trees,
 * selective copying and readable enum names. CopyObject walks an object's public properties and
 * calls itself through CopyDynamic for each nested value, using that value's runtime type; arrays
 * are cloned element by element, XML nodes are deep-cloned and generic collections are rebuilt
 * through their Add method. RecursiveCore compares two objects and builds a ChangedPropertyNode
 * tree whose root is named after the type and whose children are named after properties.
 * CopyPropertiesByNames takes such a tree and copies only the named properties from source to
 * dest. The compare and the selective copy both first pass their inputs through
 * SetDefaultValuesToObject, which changes MatrixReportContents instances in place.
 */
using NormeRex.Data.Xml;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;

namespace NormeRex.Data.Xml
{
    public static class ModelExtensions
    {
        /// <summary>
        /// These overloads create the copy from the declared type, so properties that exist only on
        /// a subclass of the instance are not copied at the top level; nested values are always
        /// copied by their runtime type.
        /// </summary>
        public static UserLayoutType CreateCopy(this UserLayoutType original) => CopyObject(original);
        public static ResultsExport CreateCopy(this ResultsExport original) => CopyObject(original);
        public static AssayRunDetails CreateCopy(this AssayRunDetails original) => CopyObject(original);
        public static ResourceReferencesReference CreateCopy(this ResourceReferencesReference original) => CopyObject(original);
        public static MatrixTransformAnalysis CreateCopy(this MatrixTransformAnalysis original) => CopyObject(original);
        public static T CopyReflectionObject<T>(T original) where T : new() => CopyObject(original);
        /// <summary>
        /// Passing true builds the copy from the instance's runtime type, so a derived report
        /// element comes back as the same derived type.
        /// </summary>
        public static UncommonDosesSettingsData CreateCopy(this UncommonDosesSettingsData original) => CopyObject(original, true);

        /// <summary>
        /// Creates a new instance of type T and copies all public properties 
        /// from the original object to the new instance.
        /// </summary>
        /// <typeparam name="T">The type that should be copied.</typeparam>
        /// <param name="original">The instance that should be copied.</param>
        /// <returns>A new instance of type T with copied values from the original object.</returns>
        public static T CreateCopy<T>(this T original) where T : BaseReportElement, new() => 
            CopyObject(original, true);

        /// <summary>
        /// Checks, a specified properties of two objects are equal. If no props are given
        /// all props from the current object given are used.
        /// </summary>
        public static bool AreEqual<T>(this T current, T other, string[] include = null) where T : class
        {
            // DeclaredOnly limits the comparison to properties declared on the compile-time type T
            // itself; properties it inherits are not compared.
            var propertyNames = typeof(T).GetProperties(
                BindingFlags.Public | BindingFlags.DeclaredOnly |
                BindingFlags.Instance | BindingFlags.Instance);

            // Names in include that match no property are ignored, and an empty include array
            // compares nothing, so the method returns true.
            if (include != null)
            {
                return propertyNames.Where(p => include.Contains(p.Name))
                    .All(p => PropertyValuesEqual(p, current, other));
            }

            return propertyNames.All(p => PropertyValuesEqual(p, current, other));
        }

        /// <summary>
        /// Checks if a specific property exists in both objects and has the same value.
        /// </summary>
        internal static bool PropertyValuesEqual<T>(PropertyInfo p, T c, T o) where T : class
        {
            var pO = p.GetValue(c);
            var pT = p.GetValue(o);

            // A null string and an empty string count as equal here.
            if (p.PropertyType.Name.Equals("String"))
            {
                if (string.IsNullOrEmpty(pO?.ToString()) && string.IsNullOrEmpty(pT?.ToString()))
                {
                    return true;
                }
            }
            if (!p.PropertyType.IsValueType)
            {
                if (pO == null && pT == null)
                    return true;
            }

            // Reference values that do not override Equals are compared by reference, so two
            // separate objects holding the same data are unequal; boxed value types compare by
            // value, so 3 and 3 are equal.
            return pO == null ? false : pO.Equals(pT);
        }

        /// <summary>
        /// T must have a public parameterless constructor, and so must the runtime type of every
        /// nested value that is copied, because the recursion calls this method again with that
        /// type as T.
        /// </summary>
        private static T CopyObject<T>(T original, bool determineExactType = false) where T : new()
        {
            //These can share a reference
            if (original is ValueType || original is string)
            {
                return original;
            }
            else if (original == null)
            {
                return default(T);
            }

            var type = determineExactType ? original.GetType() : typeof(T);
            // Calls CopyObject reflectively so each nested value is copied as its own runtime type
            // and determineExactType is passed down the whole tree; a null obj throws here.
            object CopyDynamic(object obj) => typeof(ModelExtensions).GetMethod("CopyObject", BindingFlags.Static | BindingFlags.NonPublic)?
                                    .MakeGenericMethod(obj.GetType()).Invoke(null, new[] { obj, determineExactType });

            // Arrays and lists passed directly to this method end up here, not in the per-property
            // array branch below.
            if (original is ICollection originalCollection)
            {
                return CopyCollectionData<T>(type, originalCollection, CopyDynamic);
            }

            // Requires a public parameterless constructor on the chosen type.
            var copy = Activator.CreateInstance(type);
            var properties = type.GetProperties();
            foreach (var p in properties)
            {
                // Properties marked with CopyIgnore keep whatever value the new instance's
                // constructor gave them.
                if (p.IsDefined(typeof(CopyIgnore)))
                {
                    continue;
                }

                var originalValue = p.GetValue(original, null);

                object value = null;
                if (originalValue == null)
                {
                    value = null;
                }
                else if (originalValue is string)
                {
                    value = originalValue;
                }
                else if (originalValue is Array)
                {
                    // Clone gives a new array that still holds the original elements, so each
                    // element is replaced below with its own copy.
                    value = ((Array)originalValue).Clone();
                    Array arr1 = (Array)value;
                    for (int i = 0; i < arr1.Length; i++)
                    {
                        object single = arr1.GetValue(i);
                        if (single is string)
                        {
                            arr1.SetValue(single, i);
                        }
                        else if (single is XmlNode node)
                        {
                            // XML nodes are cloned with their whole subtree so the copy shares no
                            // nodes with the original.
                            arr1.SetValue(node.CloneNode(true), i);
                        }
                        else if (single != null)
                        {
                            // Value-type elements pass through CopyObject unchanged; other objects
                            // are copied recursively.
                            arr1.SetValue(CopyDynamic(single), i);
                        }
                    }
                }
                else if (originalValue is XmlElement element)
                {
                    value = element.CloneNode(true);
                }
                else
                {
                    // Nested objects and collections are copied recursively; boxed value types are
                    // returned as they are.
                    value = CopyDynamic(originalValue);
                }

                // For a read-only property the copied value is computed and then dropped.
                if (p.CanWrite)
                {
                    p.SetValue(copy, value, null);
                }
            }
            return (T)copy;
        }

        /// <summary>
        /// Rebuilds a generic collection by creating an empty instance and adding a copy of each
        /// item. Example: a List of two objects becomes a new List holding two copies.
        /// </summary>
        private static T CopyCollectionData<T>(Type type, ICollection original, Func<object, object> dynamicCopy) where T : new()
        {
            var method = type.GetMethod("Add");
            // A non-generic collection, an array, or a type with no public Add is returned as the
            // same reference, so the copy shares it with the original.
            if (!type.IsGenericType || method == null)
            {
                return (T)(object)original;
            }

            // Any failure here is swallowed and the original collection returned; a Dictionary,
            // whose Add takes two arguments, and a collection holding a null item both end that
            // way.
            try
            { //Try structured method.
                var cast = (T)Activator.CreateInstance(type);
                foreach (var item in original)
                {
                    method.Invoke(cast, new object[] { dynamicCopy(item) });
                }
                return cast;
            }
            catch (Exception) { }

            //Return old data.
            return (T)(object)original;
        }

        /// <summary>
        /// Shallow copy: every writable public property of T is assigned, so nested objects and
        /// arrays are shared between source and dest.
        /// </summary>
        public static void CopyObjectProperties<T>(this T source, T dest) where T : class
        {
            CopyPropertiesValues(source, dest);
        }

        public static void CopyXmlSpecifiedProperties<T>(this T source, T dest) where T : class
        {
            // Properties come from dest's runtime type and are read from source too, so source
            // must be of the same type or have the same properties.
            var properties = dest.GetType().GetProperties();
            var specifiedProperties = properties.Where(p => p.Name.EndsWith("Specified"));
            foreach (var specifiedProperty in specifiedProperties)
            {
                var isMappingSpecified = specifiedProperty.GetValue(source, null);

                if (isMappingSpecified is bool specValue && specValue)
                {
                    // Turns a flag name such as "CountSpecified" into the name of the value it
                    // guards, "Count".
                    var propertyName = specifiedProperty.Name.Replace("Specified", string.Empty);
                    var propertyToSet = properties.FirstOrDefault(p => string.Equals(p.Name, propertyName));
                    if (propertyToSet != null)
                    {
                        var val = propertyToSet.GetValue(source, null);
                        // The value is copied to dest only while the flag on source is true.
                        propertyToSet.SetValue(dest, CopyObject(val), null);
                    }
                }
                // The flag itself is always copied, whether true or false, so dest ends up with
                // the same flags as source.
                specifiedProperty.SetValue(dest, isMappingSpecified, null);
            }

            // All string properties are then copied regardless of any Specified flag.
            var stringProperties = properties.Where(p => p.PropertyType == typeof(string));
            CopyPropertiesValues(source, dest, stringProperties);
        }

        private static void CopyPropertiesValues<T>(T source, T dest, IEnumerable<PropertyInfo> props = null) where T : class
        {
            // With no list given, properties come from the declared type T, not the runtime type;
            // only writable ones are set, and values are assigned by reference.
            var propertyInfos = props ?? typeof(T).GetProperties();
            foreach (var property in propertyInfos)
            {
                if (property.CanWrite)
                {
                    var propFromSource = property.GetValue(source, null);
                    property.SetValue(dest, propFromSource, null);
                }
            }
        }

        public static IEnumerable<string> GetUserFriendlyNamesFromEnum<T>() where T : Enum
        {
            // The pattern is made of zero-width boundaries, so Replace inserts a space at each one
            // and removes no characters.
            var r = GetRegexForCapitalLetters();
            return Enum.GetValues(typeof(T))
                .Cast<T>()
                .Select(s => r.Replace(s.ToString(), " "));
        }

        public static string GetUserFriendlyNameFromEnumValue<T>(T value) where T : Enum
        {
            var r = GetRegexForCapitalLetters();
            // Example: "HTMLReport" becomes "HTML Report" and "Dose2" becomes "Dose 2".
            return r.Replace(value.ToString(), " ");
        }

        public static string EnumToSentenceString<T>(T value) where T : Enum
        {
            // Example: "HTMLReport" becomes "html report" here and then "Html report".
            var text = GetUserFriendlyNameFromEnumValue(value).ToLower();
            return text[0].ToString().ToUpper() + text.Substring(1);
        }

        public static Regex GetRegexForCapitalLetters()
        {
            // Three boundaries: before the last capital of an acronym that starts a new word,
            // before any capital that follows a non-capital (not at the start of the text), and
            // after a letter that is followed by a non-letter.
            return new Regex("(?<=[A-Z])(?=[A-Z][a-z])|(?<=[^A-Z])(?=[A-Z])|(?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);
        }

        /// <summary>
        /// Copies only the properties named by the children of propsToCopy, descending into each
        /// child node for nested objects; a tree from GetChangedPropertyNode fits here, and its
        /// root's own name is not used.
        /// </summary>
        public static void CopyPropertiesByNames<T>(this T source, T dest, ChangedPropertyNode propsToCopy) where T : class
        {
            if (source == null || dest == null)
            {
                throw new ArgumentNullException($"Input item \"{(source == null ? "source" : "dest")}\" is null");
            }

            // Both objects are given the same defaults as in RecursiveCore, so unset
            // MatrixReportContents flags are set to true on source and dest before copying.
            SetDefaultValuesToObject(source);
            SetDefaultValuesToObject(dest);

            void DynamicCopy(object sourceObj, object destObj, ChangedPropertyNode childNode)
            {
                typeof(ModelExtensions).GetMethod("CopyPropertiesByNames", BindingFlags.Static | BindingFlags.Public)?
                    .MakeGenericMethod(sourceObj.GetType())
                    .Invoke(null, new[] { sourceObj, destObj, childNode });
            }

            // Includes non-public instance properties of source's runtime type, keeping only those
            // whose names match a child of propsToCopy; a null Children list throws here.
            foreach (var property in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic).Where(x => propsToCopy.Children.Any(y => y.PropertyName.Equals(x.Name))))
            {
                if (!property.CanWrite)
                    continue;

                // Value types, enums and strings are assigned directly; the filter above already
                // guarantees the name is listed.
                if (property.PropertyType.IsValueType || property.PropertyType.IsEnum || property.PropertyType.Equals(typeof(string)))
                {
                    if (!(propsToCopy.Children?.Any(x => x.PropertyName == property.Name) == false))
                        property.SetValue(dest, property.GetValue(source, null), null);
                }
                else
                {
                    var oldValue = property.GetValue(source, null);
                    var newValue = property.GetValue(dest, null);
                    // The child node holds the nested names to copy inside this property.
                    var newChildForChecking = propsToCopy.Children.FirstOrDefault(y => y.PropertyName == property.Name);

                    if (newChildForChecking == null) continue;

                    // A null value on source makes dest's value null too.
                    if (oldValue == null && newValue != null)
                    {
                        property.SetValue(dest, oldValue, null);
                        continue;
                    }

                    if (oldValue != null && newValue == null)
                    {
                        // A missing destination object is created from the source's runtime type,
                        // which needs a parameterless constructor; a missing array becomes a copy
                        // of the source's array. The recursion then copies only the listed child
                        // names into it.
                        property.SetValue(dest, oldValue is Array array ? array.Clone() : Activator.CreateInstance(oldValue.GetType()), null);
                        newValue = property.GetValue(dest, null);
                    }

                    // Recursion uses source's runtime type, so only the child node's names are
                    // copied inside the nested object.
                    if (oldValue != null && newValue != null)
                        DynamicCopy(oldValue, newValue, newChildForChecking);
                }
            }
        }

        /// <summary>
        /// Tree node: at the root PropertyName holds a type name, below it property names; Value is
        /// filled only by the equal-check path.
        /// </summary>
        public class ChangedPropertyNode
        {
            public ChangedPropertyNode(List<ChangedPropertyNode> children = null)
            {
                // Children is never null after construction, which the code walking the tree
                // relies on.
                Children = children ?? new List<ChangedPropertyNode>();
            }

            public string PropertyName { get; set; }
            public string Value { get; set; }
            public List<ChangedPropertyNode> Children { get; set; }
        }

        /// <summary>
        /// Returns null when no listed property differs; otherwise one root named after newObject's
        /// type, since every node added at a level uses that same type name.
        /// </summary>
        public static ChangedPropertyNode GetChangedPropertyNode<T>(this T oldObject, T newObject, ICollection<string> propertyNamesToCheckChanges) where T : class, new()
        {
            var changedPropertyNode = RecursiveCore(oldObject, newObject, propertyNamesToCheckChanges, CheckValueTypePropertiesNotEqual);

            return changedPropertyNode?.FirstOrDefault();
        }

        /// <summary>
        /// Uses CheckValueTypePropertiesEqual, which records every listed value, enum or string
        /// property with the old value's text without comparing the two values.
        /// </summary>
        private static ChangedPropertyNode GetEqualPropertyNode<T>(T oldObject, T newObject, ICollection<string> propertyNamesToCheckChanges) where T : class, new()
        {
            var equalPropertyNode = RecursiveCore(oldObject, newObject, propertyNamesToCheckChanges, CheckValueTypePropertiesEqual);

            return equalPropertyNode?.FirstOrDefault();
        }

        public static ChangedPropertyNode GetEqualPropertyNodeForItems<T>(this T oldObject, T newObject, ICollection<string> propertyNamesToCheckChanges) where T : class, new()
        {
            return GetEqualPropertyNode(oldObject, newObject, propertyNamesToCheckChanges);
        }


        /// <summary>
        /// Adds a node only if no existing name matches case-insensitively, then returns the last
        /// node in the list, which is the new node whenever one was added.
        /// </summary>
        private static ChangedPropertyNode AddNewPropertyNode(List<ChangedPropertyNode> changedPropertyNodes,
            string propertyName, string propertyValue = null)
        {
            if (!changedPropertyNodes.Any(x => string.Equals(x.PropertyName, propertyName, StringComparison.InvariantCultureIgnoreCase)))
            {
                changedPropertyNodes.Add(new ChangedPropertyNode()
                {
                    PropertyName = propertyName,
                    Value = propertyValue
                });
            }

            return changedPropertyNodes.Last();
        }

        private static void AddNewPropertyNodesAfterRecursiveCall(List<ChangedPropertyNode> changedPropertyNodes, string oldObjectTypeName,
            List<ChangedPropertyNode> childrenChangedPropertyNodes, string propertyName)
        {
            // A nested comparison with no differences adds nothing, not even the parent's root
            // node.
            if (!childrenChangedPropertyNodes.Any())
            {
                return;
            }
            
            var root = AddNewPropertyNode(changedPropertyNodes, oldObjectTypeName);
            root.Children.AddRange(childrenChangedPropertyNodes);

            // The nested result is named after the nested type and is renamed to the property.
            // Example: property "Options" of type "OptionsData" with a changed "Limit" gives root,
            // then "Options", then "Limit".
            root.Children.Last().PropertyName = propertyName;
        }

        private static void CheckValueTypePropertiesNotEqual(object oldObjectData, object newObjectData, PropertyInfo property,
            string objectTypeName, List<ChangedPropertyNode> changedPropertyNodes)
        {
            // A difference is one side being null while the other is not, or both being non-null
            // and not Equal.
            if (oldObjectData != null && newObjectData == null ||
                    oldObjectData == null && newObjectData != null ||
                    (oldObjectData != null && newObjectData != null && !oldObjectData.Equals(newObjectData)))
            {
                var root = AddNewPropertyNode(changedPropertyNodes, objectTypeName);

                if (!property.Name.EndsWith("Specified"))
                {
                    AddNewPropertyNode(root.Children, property.Name);

                    // Non-enum value types also list their "Specified" partner, so copying by
                    // names carries the flag with the value. Example: Count 3 then 5 lists "Count"
                    // and "CountSpecified"; enums and strings list only their own name.
                    if (property.PropertyType.IsValueType && !property.PropertyType.IsEnum)
                    {
                        AddNewPropertyNode(root.Children, property.Name + "Specified");
                    }
                }
                else if (!changedPropertyNodes.Last().Children.Any(x => x.PropertyName.Equals(property.Name)))
                {
                    // A changed Specified flag is listed only if its name is not already there.
                    AddNewPropertyNode(root.Children, property.Name);
                }
            }
        }

        private static void CheckValueTypePropertiesEqual(object oldObjectData, object newObjectData, PropertyInfo property,
            string objectTypeName, List<ChangedPropertyNode> changedPropertyNodes)
        {
            // Records the property under the type root with the old value as text, or null when
            // the old value is null.
            AddNewPropertyNode(AddNewPropertyNode(changedPropertyNodes, objectTypeName).Children,
                property.Name, oldObjectData?.ToString());
        }

        private static List<ChangedPropertyNode> RecursiveCore<T>(T oldObject, T newObject, ICollection<string> propertyNamesToCheck,
            Action<object, object, PropertyInfo, string, List<ChangedPropertyNode>> checkValueTypeProperty) where T : class, new()
        {
            // Calls RecursiveCore reflectively with destObj's runtime type as T, which must be a
            // class with a public parameterless constructor.
            List<ChangedPropertyNode> RecursiveCore(object sourceObj, object destObj) => 
                typeof(ModelExtensions).GetMethod("RecursiveCore", BindingFlags.Static | BindingFlags.NonPublic)?
                    .MakeGenericMethod(destObj.GetType())
                    .Invoke(null, new object[] { sourceObj, destObj, propertyNamesToCheck, checkValueTypeProperty }) as List<ChangedPropertyNode>;

            var changedPropertyNodes = new List<ChangedPropertyNode>();

            // The run-time type of the new object, as the recursion below uses: items held under an abstract base
            // (the report's ReportItemBase items) are compared by their own properties.
            var objectType = newObject.GetType();
            // A missing old object is compared as a freshly constructed one, so every listed value
            // that differs from its default appears as changed.
            if (oldObject == null) oldObject = new T();

            // Both inputs are changed in place, so an unset flag and an explicit true compare
            // equal.
            SetDefaultValuesToObject(oldObject);
            SetDefaultValuesToObject(newObject);

            foreach (var property in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic))
            {

                // Read-only properties are neither compared nor descended into.
                if (!property.CanWrite)
                    continue;

                var isValueType = property.PropertyType.IsValueType;
                var oldObjectProperty = property.GetValue(oldObject, null);
                var newObjectProperty = property.GetValue(newObject, null);

                if (isValueType || property.PropertyType.IsEnum || property.PropertyType == typeof(string))
                {
                    // The name filter applies at every level of the recursion, not only at the
                    // top.
                    if (propertyNamesToCheck.Contains(property.Name))
                    {
                        checkValueTypeProperty(oldObjectProperty, newObjectProperty, property, objectType.Name, changedPropertyNodes);
                    }
                }
                else
                {
                    if (propertyNamesToCheck.Contains(property.Name))
                    {
                        // An object removed from the new side is listed by name only.
                        if (oldObjectProperty != null && newObjectProperty == null)
                        {
                            AddNewPropertyNode(AddNewPropertyNode(changedPropertyNodes, objectType.Name).Children, property.Name).PropertyName = property.Name;
                        }

                        // An array that is new on the new side is listed by name; its items are
                        // not compared.
                        if (oldObjectProperty == null && property.PropertyType.IsArray)
                        {
                            if (newObjectProperty != null)
                                AddNewPropertyNode(AddNewPropertyNode(changedPropertyNodes, objectType.Name).Children, property.Name);
                        }
                        else if (oldObjectProperty == null)
                        {
                            // A nested object missing on the old side is compared against a fresh
                            // default; if both sides are null, a new instance of the declared type
                            // is compared instead.
                            AddNewPropertyNodesAfterRecursiveCall(changedPropertyNodes, objectType.Name,
                                newObjectProperty != null ? RecursiveCore(null, newObjectProperty) : RecursiveCore(null, Activator.CreateInstance(property.PropertyType)), property.Name);
                        }
                    }

                    // Nested objects present on both sides are always descended into, even when
                    // their name is not listed; arrays present on both sides are never compared.
                    if (oldObjectProperty != null && newObjectProperty != null && !(oldObjectProperty is Array))
                    {
                        AddNewPropertyNodesAfterRecursiveCall(changedPropertyNodes, objectType.Name, RecursiveCore(oldObjectProperty, newObjectProperty), property.Name);
                    }
                }
            }

            return changedPropertyNodes;   
        }

        /// <summary>
        /// Only MatrixReportContents is changed; any other object is returned untouched.
        /// </summary>
        private static object SetDefaultValuesToObject(this object target)
        {
            if (target is MatrixReportContents content)
            {
                // Example: IncludeInMatrixTablesSpecified false sets both it and
                // IncludeInMatrixTables to true; once the flag is set, the value is left alone
                // even if false.
                if (!content.IncludeInMatrixTablesSpecified)
                    content.IncludeInMatrixTablesSpecified = content.IncludeInMatrixTables = true;
                if (!content.IncludeInSampleTablesSpecified)
                    content.IncludeInSampleTablesSpecified = content.IncludeInSampleTables = true;
            }

            return target;
        }
    }
}
