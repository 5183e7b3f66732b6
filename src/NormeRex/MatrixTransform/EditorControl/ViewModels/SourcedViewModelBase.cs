/*
 * Shared base for editor view models. It resolves the data hub, security, notification and local
 * settings services from the container once, at construction, and caches whether the Pro license
 * feature is present. It also offers helpers that test whether a list of matrix ids overlaps the
 * hub's endpoint, kinetic or scan, numeric field or string field lists. Subclasses provide
 * read-only handling and their cleanup through DisposeExecute, which both Dispose and the
 * finalizer call.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Controls;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    internal abstract class SourcedViewModelBase : ViewModelBase, IDisposable
    {
        protected SourcedViewModelBase(IDependencyContainer container)
        {
            // A null container fails here, before any Resolve call.
            if (container == null)
                throw new ArgumentNullException("container");

            Container = container;
            Hub = Container.Resolve<TransformsDataHub>();
            EnhancedSecurity = Container.Resolve<ISecurityManagerClient>();
            NotificationService = Container.Resolve<INotificationService>();
            LocalSettingsProvider = Container.Resolve<ILocalSettingsProvider>();
            var features = container.Resolve<ILicenseFeatures>();
            IsProLicenseAvailable = features.HasFeature(Features.Pro);
        }

        protected IDependencyContainer Container { get; }
        protected TransformsDataHub Hub { get; }
        protected ISecurityManagerClient EnhancedSecurity { get; }
        protected INotificationService NotificationService { get; }
        protected ILocalSettingsProvider LocalSettingsProvider { get; }
        protected bool IsProLicenseAvailable { get; }

        /// <summary>
        /// Returns true when any id in matrixIds equals the Id of any matrix in the collection, so
        /// an empty id list always gives false; the cost grows with the product of the two list
        /// sizes.
        /// </summary>
        private bool DoIntersect(IReadOnlyList<OutputMatrix> collection, IReadOnlyList<string> matrixIds)
        {
            return matrixIds.Any(id => collection.Any(em => em.Id == id));
        }

        protected MatrixGroupType TypeOrDefault(MatrixGroupType type, bool state)
        {
            return state ? type : MatrixGroupType.None;
        }

        protected bool HasEndpoint(IReadOnlyList<string> matrixIds)
        {
            return DoIntersect(Hub.EndpointMatrices, matrixIds);
        }

        /// <summary>
        /// Numeric fields count as endpoint-like, so an id found only among the numeric fields
        /// still returns true.
        /// </summary>
        protected bool HasEndpointLike(IReadOnlyList<string> matrixIds)
        {
            return HasEndpoint(matrixIds) || HasNumericField(matrixIds);
        }

        protected bool HasKineticOrScan(IReadOnlyList<string> matrixIds)
        {
            return DoIntersect(Hub.XYMatrices, matrixIds) || DoIntersect(Hub.ScanMatrices, matrixIds);
        }

        protected bool HasNumericField(IReadOnlyList<string> matrixIds)
        {
            return DoIntersect(Hub.NumericFields, matrixIds);
        }

        protected bool HasStringField(IReadOnlyList<string> matrixIds)
        {
            return DoIntersect(Hub.StringFields, matrixIds);
        }

        protected bool HasField(IReadOnlyList<string> matrixIds)
        {
            return HasNumericField(matrixIds) || HasStringField(matrixIds);
        }

        public abstract void SetIsReadOnly(bool isReadOnly);

        /// <summary>
        /// Runs the cleanup when the object is collected without Dispose having been called; this
        /// happens on the finalizer thread.
        /// </summary>
        ~SourcedViewModelBase()
        {
            DisposeExecute();
        }

        public void Dispose()
        {
            DisposeExecute();

            // Stops the finalizer from running DisposeExecute a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }

        protected abstract void DisposeExecute();
    }
}
