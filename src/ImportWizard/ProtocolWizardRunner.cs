/*
 * Runs the protocol wizard as a modal dialog. The constructor registers services into the given
 * container, sets up the dispatcher helper, and resolves the wizard step context and view model
 * that the later calls share. ShowWizard opens the window. When files are passed, it first moves
 * the wizard past the data source step and fills in the file selection. The dialog outcome is
 * turned into a WizardResult. Dispose resets the context's import state and disposes the
 * container, so it belongs after ShowWizard returns.
 */
using NormeRex.Desktop.ProtocolWizard.ViewModels;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;

using System;
using System.Linq;
using System.Windows;

using GalaSoft.MvvmLight.Threading;

namespace ImportWizard
{
  class ProtocolWizardRunner : IDisposable
  {
    private readonly IDependencyContainer container;
    private readonly ProtocolWizardStep wizardStep;
    private readonly ProtocolWizardViewModel viewModel;

    public ProtocolWizardRunner(IDependencyContainer container)
    {
      this.container = ContainerExtensions.RegisterServices(container);

      // DispatcherHelper.Initialize captures the calling thread's dispatcher, so the runner should
      // be constructed on the UI thread that later shows the window.
      DispatcherHelper.Initialize();

      wizardStep = Container.Resolve<ProtocolWizardStep>();
      viewModel = Container.Resolve<ProtocolWizardViewModel>();
    }

    private IDependencyContainer Container
    {
      get { return container; }
    }

    private ProtocolWizardStep Context
    {
      get { return wizardStep; }
    }

    private ProtocolWizardViewModel Model
    {
      get { return viewModel; }
    }

    public WizardResult ShowWizard(string protocolName = null, string[] files = null)
    {
      var window = Container.Resolve<WizardMainWindow>();
      // The window is registered before InitializeWizard, so anything resolving IMainWindow during
      // initialization gets this window.
      Container.RegisterInstance<IMainWindow>(window);

      InitializeWizard(protocolName, files);

      // ShowDialog returns a nullable bool, and only an explicit true counts as success; false or
      // null gives a failure result.
      return (window.ShowDialog() == true
        ? WizardResult.FromContext(Context)
        : WizardResult.CreateFailure());
    }

    private void InitializeWizard(string protocolName, string[] files)
    {
      Context.RequestedProtocolName = protocolName;

      var step = Container.Resolve<DataSourceStep>();
      Model.Init(step);

      if (HasFiles(files))
      {
        ImportFiles(files);
      }
    }

    /// <summary>
    /// A null array and an empty array both mean there is no pre-selection, so the wizard stays on
    /// the data source step.
    /// </summary>
    private bool HasFiles(string[] files)
    {
      if (files is null)
      {
        return false;
      }

      return files.Any();
    }

    /// <summary>
    /// Each helper returns false when the current step is not the expected type, which silently
    /// stops the automatic advance. MoveNext runs only after both helpers succeed.
    /// </summary>
    private void ImportFiles(string[] files)
    {
      if (!AdvanceFromDataSource())
      {
        return;
      }

      if (!SelectFiles(files))
      {
        return;
      }

      Model.CurrentStep.MoveNext();
    }

    private bool AdvanceFromDataSource()
    {
      var step = Model.CurrentStep as DataSourceStep;
      if (step is null)
      {
        return false;
      }

      // Measurement import is chosen before NextCommand runs, so the command advances with that
      // choice. SelectFiles then expects the file selection step to be current.
      step.MeasurementsImport = true;
      step.NextCommand.Execute(null);

      return true;
    }

    private bool SelectFiles(string[] files)
    {
      var step = Model.CurrentStep as FileSelectionStep;
      if (step is null)
      {
        return false;
      }

      // Going back is blocked so the user cannot change the data source the runner already chose.
      step.DisableBackwardNavigation();

      step.Selector.AutoImportMeasurementsEnabled = 
        step.Selector.AutoImportMeasurements = true;

      // HasFiles guarantees at least one path. Several paths replace the multi-file list, which is
      // cleared first, while a single path such as ["a.csv"] sets Filename instead.
      if (files.Length > 1)
      {
        step.Selector.IsMultipleFilesSelected = true;
        step.Selector.Files.Clear();

        foreach (var x in files)
        {
          step.Selector.AddFileToList(x);
        }
      }
      else
      {
        step.Selector.IsMultipleFilesSelected = false;
        step.Selector.Filename = files[0];
      }

      return true;
    }

    public void Dispose()
    {
      Context.ResetImportState();
      Container.Dispose();
    }
  }
}
