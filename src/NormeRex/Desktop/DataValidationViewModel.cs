/*
 * A base view model that requires a dependency container, exposes it publicly and resolves a
 * logger from it once, when the object is built.
 */
using System;

namespace NormeRex.Desktop
{
	public abstract class DataValidationViewModel : ValidationViewModel
	{
		private readonly global::NormeRex.PlugIns.IDependencyContainer _container;
		private readonly global::NormeRex.PlugIns.Logging.ILog _log;
		protected DataValidationViewModel(global::NormeRex.PlugIns.IDependencyContainer container)
		{
			global::NormeRex.PlugIns.IDependencyContainer dependencyContainer = container;
			// Null is rejected before the container is stored or used to resolve the logger.
			if (dependencyContainer == null)
			{
				throw new global::System.ArgumentNullException("container");
			}
			_container = dependencyContainer;
			_log = container.Resolve<global::NormeRex.PlugIns.Logging.ILog>();
		}
		public global::NormeRex.PlugIns.IDependencyContainer Container
		{
			get
			{
				return _container;
			}
		}
		protected global::NormeRex.PlugIns.Logging.ILog Log
		{
			get
			{
				return _log;
			}
		}
	}
}
