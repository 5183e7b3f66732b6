/*
 * A plain settable holder for one tweak combo: id, label, XPath root, namespaces, and a map from
 * each option name to its array of tweaks.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.Models
{
    public class TweakComboDetails
    {
        public Dictionary<string, Tweak[]> Tweaks
        {
            get { return _tweaks; }
            set { _tweaks = value; }
        }

        /// <summary>
        /// Built from the Tweaks keys on every read, so it throws while Tweaks is null. Changes to
        /// the returned list do not alter Tweaks.
        /// </summary>
        public List<string> Options
        {
            get { return Tweaks.Keys.ToList(); }
        }

        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public string XPathRoot
        {
            get { return _xpathRoot; }
            set { _xpathRoot = value; }
        }

        public NamespacesNamespace[] Namespaces
        {
            get { return _namespaces; }
            set { _namespaces = value; }
        }

        /// <summary>
        /// Every field starts null, and nothing in this class fills them; callers must set them
        /// through the properties.
        /// </summary>
        Dictionary<string, Tweak[]> _tweaks = null;
        string _id = null;
        string _label = null;
        string _xpathRoot = null;
        NamespacesNamespace[] _namespaces = null;
    }
}
