/*
 * Holds an optional rectangle in Area with no logic beyond get and set; null means no area is
 * stored.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Annotations.Storage;
using static NormeRex.Data.Layout.LayoutDetails;
// ReSharper disable once CheckNamespace
namespace FillSettingsEditorHost
{
    internal class SelectionHolder
    {
        private Rect? area;

        public SelectionHolder()
        {
        }

        public Rect? Area
        {
            get { return area; }
            set { area = value; }
        }
    }
}
