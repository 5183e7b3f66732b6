/*
 * Holds the fill options edited in the layout editor and reports each change twice: as a
 * property-change notification for bindings and as an OnChanged call to every subscribed observer.
 * Sample types come from the current user layout. The first one is selected on construction, and
 * selecting a type sets Group to one more than the highest group that type uses in the current
 * container. Subscribe adds an observer at most once and returns a disposable that removes it
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Data.Layout;
using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
using NormeRex.Layout.Sampling.Models;
using NormeRex.PlugIns;
	
namespace NormeRex.Desktop.Controls.LayoutEditor.Models
{
  using NormeRex.Desktop.Controls.LayoutEditor.Observer;

  public class FillEditSettingsViewModel : ViewModelBase, ISampleShapeConfig, IObservable<FillEditSettingsViewModel>
  {
    #region ctor

    /// <summary>
    /// The order matters: the container field must be set before Container is read, and
    /// LayoutBuilder must be resolved before InitializeSampleTypes reads its UserLayout.
    /// </summary>
    public FillEditSettingsViewModel(IDependencyContainer container)
    {
      if (container == null)
      {
        throw new System.ArgumentNullException(nameof(container));
      }

      _dependencyContainer = container;
      _layoutBuilder = Container.Resolve<LayoutBuilder>();

      InitializeSampleTypes();
    }

    private void InitializeSampleTypes()
    {
      // Built once into a list, so every enumeration yields the same SampleTypeViewModel instances.
      SampleTypes = LayoutBuilder.UserLayout.SampleTypes.Select(it => new SampleTypeViewModel(it)).ToList();
      // First throws InvalidOperationException when the layout defines no sample types. Because
      // the assignment goes through the property setter, it also computes the initial Group.
      SelectedSampleType = SampleTypes.First();
    }

    #endregion

    #region Fields

    private bool _isIncrement;

    private bool _isShowNextTime;

    private bool _isRectangularFill;

    private int _replicates;

    private bool _isRepFillDirectionByRow;

    private bool _isFillDirectionByRow;

    private int _group;

    private IEnumerable<SampleTypeViewModel> _sampleTypes;

    private SampleTypeViewModel _selectedSampleType;

    private readonly IDependencyContainer _dependencyContainer;

    private readonly LayoutBuilder _layoutBuilder;

    private readonly List<IObserver<FillEditSettingsViewModel>> _observers = new List<IObserver<FillEditSettingsViewModel>>();

    #endregion

    #region Props

    private IDependencyContainer Container => _dependencyContainer;

    private LayoutBuilder LayoutBuilder => _layoutBuilder;

    private List<IObserver<FillEditSettingsViewModel>> Observers => _observers;

    /// <summary>
    /// Each setter below ignores a value equal to the current one. Otherwise it stores the value,
    /// raises PropertyChanged and then notifies every observer.
    /// </summary>
    public bool IsIncrement
    {
      get => _isIncrement;
      set
      {
        if (_isIncrement == value)
          return;

        _isIncrement = value;

        RaisePropertyChanged(nameof(IsIncrement));
        NotifyObservers();
      }
    }

    public bool IsShowNextTime
    {
      get => _isShowNextTime;
      set
      {
        if (_isShowNextTime == value)
          return;

        _isShowNextTime = value;

        RaisePropertyChanged(nameof(IsShowNextTime));
        NotifyObservers();
      }
    }

    public bool IsRectangularFill
    {
      get => _isRectangularFill;
      set
      {
        if (_isRectangularFill == value)
          return;

        _isRectangularFill = value;

        RaisePropertyChanged(nameof(IsRectangularFill));
        NotifyObservers();
      }
    }

    public int Replicates
    {
      get => _replicates;
      set
      {
        if (_replicates == value)
          return;

        _replicates = value;

        RaisePropertyChanged(nameof(Replicates));
        NotifyObservers();
      }
    }

    public bool IsRepFillDirectionByRow
    {
      get => _isRepFillDirectionByRow;
      set
      {
        if (_isRepFillDirectionByRow == value)
          return;

        _isRepFillDirectionByRow = value;

        RaisePropertyChanged(nameof(IsRepFillDirectionByRow));
        NotifyObservers();
      }
    }

    public bool IsFillDirectionByRow
    {
      get => _isFillDirectionByRow;
      set
      {
        if (_isFillDirectionByRow == value)
          return;

        _isFillDirectionByRow = value;

        RaisePropertyChanged(nameof(IsFillDirectionByRow));
        NotifyObservers();
      }
    }

    public int Group
    {
      get => _group;
      set
      {
        if (_group == value)
          return;

        _group = value;

        RaisePropertyChanged(nameof(Group));
        NotifyObservers();
      }
    }

    public IEnumerable<SampleTypeViewModel> SampleTypes
    {
      get => _sampleTypes;
      private set => _sampleTypes = value;
    }

    /// <summary>
    /// This setter has no equality check, so it always recomputes Group and raises PropertyChanged.
    /// Observers hear of the change only through Group, and only when that number actually changes.
    /// </summary>
    public SampleTypeViewModel SelectedSampleType
    {
      get => _selectedSampleType;
      set
      {
        _selectedSampleType = value;

        UpdateSampleTypeGroup();

        RaisePropertyChanged(nameof(SelectedSampleType));
      }
    }
    
    /// <summary>
    /// Null when no sample type is selected.
    /// </summary>
    public int? SampleTypeId => SelectedSampleType?.Id;

    #endregion

    #region IObservable

    /// <summary>
    /// A repeated subscription is not added again, but each call still returns a new Unsubscriber.
    /// Disposing any of them removes the observer.
    /// </summary>
    public System.IDisposable Subscribe(IObserver<FillEditSettingsViewModel> observer)
    {
      if (!Observers.Contains(observer))
      {
        Observers.Add(observer);
      }

      return new Unsubscriber(Observers, observer);
    }

    public void UpdateSampleTypeGroup()
    {
      var unused = LayoutDetails.UnusedType;

      // Group keeps its previous value when nothing is selected or the unused type is selected.
      if (!SampleTypeId.HasValue || SampleTypeId == unused) return;

      // Example: if the highest group used by the selected type in the current container is 3,
      // Group becomes 4.
      Group = LayoutBuilder.UserLayout.Containers[LayoutBuilder.CurrentContainer].HighestGroupNum(SampleTypeId.Value) + 1;
    }

    #endregion

    #region Private

    void NotifyObservers()
    {
      foreach (var observer in Observers)
      {
        observer.OnChanged(this);
      }
    }

    /// <summary>
    /// Removes its observer from the shared list. Dispose checks membership first, so disposing
    /// more than once does nothing further.
    /// </summary>
    private class Unsubscriber : System.IDisposable
    {
      private readonly List<IObserver<FillEditSettingsViewModel>> _observers;
      private readonly IObserver<FillEditSettingsViewModel> _observer;

      public Unsubscriber(List<IObserver<FillEditSettingsViewModel>> observers, IObserver<FillEditSettingsViewModel> observer)
      {
        _observers = observers;
        _observer = observer;
      }

      private List<IObserver<FillEditSettingsViewModel>> Observers => _observers;

      private IObserver<FillEditSettingsViewModel> Observer => _observer;

      public void Dispose()
      {
        if (Observer == null) return;
        if (Observers.Contains(Observer))
        {
          Observers.Remove(Observer);
        }
      }
    }

    #endregion
    
  }
}
