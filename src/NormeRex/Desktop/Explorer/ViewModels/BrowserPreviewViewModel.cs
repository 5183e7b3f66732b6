/*
 * Keeps the absolute address of a preview shown in a browser, parsed once at construction and then
 * exposed read-only.
 */
using System;
using GalaSoft.MvvmLight.Command;
using JetBrains.Annotations;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.Explorer.ViewModels
{
    public class BrowserPreviewViewModel : AssayPreviewViewModelBase
    {
        private readonly Uri _uri;

        public BrowserPreviewViewModel([NotNull] IDependencyContainer container, String previewPath)
            : base(container)
        {
            // A relative or malformed path throws here, so construction fails instead of leaving
            // the address unset.
            _uri = new Uri(previewPath, UriKind.Absolute);
        }

        public Uri URI
        {
            get { return _uri; }
        }
    }
}
