/*
 * Applies XPath-targeted edits to an XML string and returns either the rewritten XML or an error
 * message. Apply parses the text and builds a namespace manager from the tweaks' prefix
 * declarations. It then edits each matching node in array order, so later tweaks see earlier
 * changes. Exceptions raised while editing are turned into a failed result; parse errors are not.
 */
using NormeRex.Common;
using NormeRex.Data.Xml;
using System;
using System.Linq;
using System.Xml.XPath;

namespace NormeRex.XmlTweaks
{
    public class TweaksApplier : ITweaksApplier
    {
        public TweaksApplier()
        {
        }

        public TweaksApplyResult Apply(string xml, ProtocolTweaks tweaks)
        {
            // A null or empty tweak list returns the input unchanged without parsing it, so even
            // malformed XML succeeds here.
            if (tweaks.Tweak?.Any() != true)
            {
                // Nothing to do
                return TweaksApplyResult.Succeeded(xml);
            }

            var xmlDocument = new System.Xml.XmlDocument();
            // LoadXml runs outside the try block, so malformed input throws an XmlException to the
            // caller instead of producing a failed result.
            xmlDocument.LoadXml(xml);

            string exceptionMessage;
            var success = ApplyTweaks(xmlDocument, tweaks, out exceptionMessage);

            if (!success)
                return TweaksApplyResult.Failed(exceptionMessage);

            return TweaksApplyResult.Succeeded(xmlDocument.OuterXml);
        }

        private bool ApplyTweaks(System.Xml.XmlDocument xmlDocument, ProtocolTweaks tweaks, out string exceptionMessage)
        {
            exceptionMessage = null;
            try
            {
                ApplyTweaksThrows(xmlDocument, tweaks);
                return true;
            }
            catch (Exception ex)
            {
                // Every exception type is caught, so the caller sees only this prefixed message
                // text, not the exception object or its stack.
                exceptionMessage = "A tweak could not be applied. " + ex.Message;
                return false;
            }
        }

        private void ApplyTweaksThrows(System.Xml.XmlDocument xmlDocument, ProtocolTweaks tweaks)
        {
            // Namespace registration happens inside the try in ApplyTweaks, so a prefix
            // declaration rejected by AddNamespace also becomes a failed result.
            var xmlNodeHelper = GetXmlNodeHelper(xmlDocument, tweaks);

            var tweaksArray = tweaks.Tweak;
            for (var i = 0; i < tweaksArray.Length; i++)
            {
                var tweak = tweaksArray[i];

                // Find the node to tweak
                var node = xmlNodeHelper.GetNodeByXPath(tweak.XPath, xmlDocument);
                var navigator = node?.CreateNavigator();

                // A tweak whose XPath yields no node is skipped silently rather than failing the
                // whole run.
                if (navigator != null)
                {
                    ApplyTweak(tweak, navigator);
                }
            }
        }

        private static XmlNodeHelper GetXmlNodeHelper(System.Xml.XmlDocument xmlDocument, ProtocolTweaks tweaks)
        {
            var xmlNamespaceManager = GetXmlNamespaceManager(xmlDocument, tweaks);
            return new XmlNodeHelper(xmlDocument, xmlNamespaceManager);
        }

        private static System.Xml.XmlNamespaceManager GetXmlNamespaceManager(System.Xml.XmlDocument xmlDocument, ProtocolTweaks tweaks)
        {
            // Create an XmlNamespaceManager for XPath evaluation, endowing it with the Namespace objects
            var xmlNamespaceManager = new System.Xml.XmlNamespaceManager(xmlDocument.NameTable);
            // Prefixes used in tweak XPaths resolve only if declared here; with no declarations,
            // only unprefixed names can be used.
            if (tweaks.Namespaces?.Namespace?.Any() == true)
            {
                var tweaksNamespaceArray = tweaks.Namespaces.Namespace;
                for (var n = 0; n < tweaksNamespaceArray.Length; n++)
                {
                    var xmlNamespace = tweaksNamespaceArray[n];
                    xmlNamespaceManager.AddNamespace(xmlNamespace.Prefix, xmlNamespace.Uri);
                }
            }

            return xmlNamespaceManager;
        }

        private static void ApplyTweak(Tweak tweak, XPathNavigator navigator)
        {
            // An unset Type falls back to SetValue; a type matched by no case below leaves the
            // node untouched.
            var tweakType = tweak.TypeSpecified ? tweak.Type : TweakType.SetValue;

            // SetValue replaces the node's text content, InnerXml replaces its children with the
            // parsed fragment, and OuterXml replaces the node itself.
            switch (tweakType)
            {
                case TweakType.SetValue:
                    navigator.SetValue(tweak.Value);
                    break;

                case TweakType.InsertInnerXml:
                    navigator.InnerXml = tweak.Value;
                    break;

                case TweakType.InsertOuterXml:
                    navigator.OuterXml = tweak.Value;
                    break;
            }
        }
    }
}
