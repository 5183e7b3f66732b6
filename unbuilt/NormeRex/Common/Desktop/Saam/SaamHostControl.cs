/*
 * Hosts a list of Saam view models bound to _saamStackPanel, with additions and removals passing
 * through a queue. A 200 ms dispatcher timer drains that queue one operation per tick. Public
 * methods move onto the dispatcher thread with Invoke before they touch the queue. Each queued
 * operation holds a function that runs only when it is dequeued, so a removal sees the list as it
 * is at that moment. A removal first sets IsDeleting on the view model, and a one-shot timer drops
 * it from the list 200 ms later. A per-id registry value, written by the do-not-show checkbox, can
 * keep a Saam from being added again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using NormeRex.Common.Desktop.Saam.UserControls;
using NormeRex.Common.Interfaces;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Common.Desktop.Saam
{
    public partial class SaamHostControl : ISaamHostControl
    {
        /// <summary>
        /// Milliseconds. The 300 ms fade-out also sets the removal delay, because
        /// InternalRemoveSaam waits 300 / 1.5 = 200 ms before it drops an item.
        /// </summary>
        private const double FadeInAnimationDuration = 300.0;
        private const double FadeOutAnimationDuration = 300.0;

        /// <summary>
        /// Set as ItemsSource in the constructor, so it is changed only from dispatcher-timer ticks
        /// and UI event handlers, never from a caller's thread.
        /// </summary>
        private readonly ObservableCollection<SaamSettingsViewModel> _activeSaams;
        private bool _animationOff;

        /// <summary>
        /// Each entry pairs the kind of operation with a producer of view models. The producer runs
        /// when the entry is dequeued, not when it is enqueued.
        /// </summary>
        private readonly Queue<Tuple<OperationType, Func<IEnumerable<SaamSettingsViewModel>>>> _operationQueue =
            new Queue<Tuple<OperationType, Func<IEnumerable<SaamSettingsViewModel>>>>();

        /// <summary>
        /// Started by each enqueue and stopped by the first tick that finds the queue empty.
        /// </summary>
        private readonly DispatcherTimer _queueOperationDispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Initializes a new instance of the <see cref="SaamHostControl"/> class.
        /// </summary>
        public SaamHostControl()
        {
            InitializeComponent();

            _activeSaams = new ObservableCollection<SaamSettingsViewModel>();

            // With one operation per tick, three queued operations take about 600 ms, plus one
            // more tick to stop the timer.
            _queueOperationDispatcherTimer.Interval = TimeSpan.FromMilliseconds(200d);
            _queueOperationDispatcherTimer.Tick += CheckOperationQueue;

            _saamStackPanel.ItemsSource = _activeSaams;
        }

        /// <summary>
        /// Cheak queue periodically
        /// </summary>
        /// <param name="sender">A method-Сaller</param>
        /// <param name="e">An event</param>
        private void CheckOperationQueue(object sender, EventArgs e)
        {
            if (_operationQueue.Any())
            {
                var operation = _operationQueue.Dequeue();
                // A null entry matches no case, so it is dequeued and dropped without effect.
                switch (operation?.Item1)
                {
                    case OperationType.Add:
                        // For Add, the producer builds a view model from the SaamSettings captured
                        // at enqueue time.
                        foreach (var saam in operation.Item2())
                        {
                            InternalAddSaam(saam);
                        }

                        break;

                    case OperationType.Remove:
                        // For Remove, the producer filters _activeSaams at this moment. For
                        // example, a RemoveById queued right after an EnqueueAddSaam with the same
                        // id finds the item, because the Add ran one tick earlier.
                        foreach (var saam in operation.Item2())
                        {
                            InternalRemoveSaam(saam);
                        }

                        break;
                }
            }
            else
            {
                // The timer then stays idle until the next enqueue restarts it.
                _queueOperationDispatcherTimer.Stop();
            }
        }

        /// <summary>
        /// Apply animation on or off
        /// </summary>
        public bool AnimationOff
        {
            get
            {
                return _animationOff;
            }

            set
            {
                _animationOff = value;
                UpdateAnimation();
            }
        }

        /// <summary>
        /// Apply changes to animation duration
        /// </summary>
        private void UpdateAnimation()
        {
            // Resources that are missing or are not Storyboards are skipped. A Storyboard that is
            // present must hold at least two DoubleAnimation children, or the casts and indexes
            // below throw. Off gives zero-length animations and on gives 300 ms.
            var fadeInAnimation = Resources["SaamFadeInAnimation"] as Storyboard;
            if (fadeInAnimation != null)
            {
                ((DoubleAnimation)fadeInAnimation.Children[0]).Duration = new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeInAnimationDuration));
                ((DoubleAnimation)fadeInAnimation.Children[1]).Duration = new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeOutAnimationDuration));
            }

            var fadeOutAnimation = Resources["SaamFadeOutAnimation"] as Storyboard;
            if (fadeOutAnimation != null)
            {
                if (AnimationOff)
                {
                    ((DoubleAnimation)fadeOutAnimation.Children[0]).Duration = new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeInAnimationDuration));
                    ((DoubleAnimation)fadeOutAnimation.Children[1]).Duration = new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeOutAnimationDuration));
                }
            }
        }

        /// <summary>
        /// Enqueues adding saam to the stack.
        /// </summary>
        /// <param name="saam">saam</param>
        public void EnqueueAddSaam(SaamSettings saam)
        {
            // Checked on the calling thread, so the caller gets the exception before any
            // dispatcher hop.
            if (saam == null)
            {
                throw new ArgumentNullException(nameof(saam));
            }

            Invoke(new Action(() =>
            {
                // The view model is built inside the producer, so it is created on the dispatcher
                // thread when the operation runs.
                _operationQueue.Enqueue(Tuple.Create<OperationType, Func<IEnumerable<SaamSettingsViewModel>>>(OperationType.Add, () => new[] { new SaamSettingsViewModel(saam) }));
                _queueOperationDispatcherTimer.Start();
            }));
        }

        /// <summary>
        /// Adds saam.
        /// </summary>
        /// <param name="saam">saam</param>
        private void InternalAddSaam(SaamSettingsViewModel saam)
        {
            // Only Saams that allow stopping read the registry. Others are shown whatever value is
            // stored.
            if (saam.CanStopShowing)
            {
                // IsSaamAllowed returns true when the stored value is above zero, and that true
                // makes this Add skip the Saam.
                var performAsk = IsSaamAllowed(saam.Id);
                if (performAsk)
                {
                    Logger.Write.Info(String.Format("The SAAM {0} is suppressed and will not be displayed.", saam.Id));
                    return;
                }
            }

            // Ids stay unique in the list, so a second Add with an id already shown is logged and
            // ignored.
            if (_activeSaams.Any(item => item.Id == saam.Id))
            {
                Logger.Write.Info(String.Format("The SAAM {0} is already displayed.", saam.Id));
                return;
            }

            _activeSaams.Add(new SaamSettingsViewModel(saam));
        }

        /// <summary>
        /// Checks whether the saam is suppressed for the current user
        /// </summary>
        /// <param name="saamId">Saam id to check</param>
        private bool IsSaamAllowed(Guid saamId)
        {
            try
            {
                // A missing value reads as the default 0, which lets the Saam be shown.
                var suppress = RegistryHelper.GetRegistryValueEx(
                    "HKEY_CURRENT_USER\\Software\\NormeRex\\NormeRex Desktop\\Analysis\\SAAM",
                    saamId.ToString(),
                    0);
                return (int)suppress > 0;
            }
            catch (System.Security.SecurityException) // We're most likely running on a host that doesn't permit registry access at all.
            {
                Logger.Write.Error("Current user has no permissions to access the registry!");
                // Permission errors are logged and rethrown, so a denied registry read aborts the
                // Add and leaves CheckOperationQueue with the exception.
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                Logger.Write.Error("Current user has no permissions to access the registry!");
                throw;
            }
        }

        /// <summary>
        /// Enqueues removing saam from the stack.
        /// </summary>
        /// <param name="saamFunc">saam</param>
        private void EnqueueRemoveSaam(Func<IEnumerable<SaamSettingsViewModel>> saamFunc)
        {
            if (saamFunc == null)
            {
                throw new ArgumentNullException(nameof(saamFunc));
            }

            // Reached only from actions run through Invoke, so the queue is touched on the
            // dispatcher thread.
            _operationQueue.Enqueue(Tuple.Create(OperationType.Remove, saamFunc));
            _queueOperationDispatcherTimer.Start();
        }

        /// <summary>
        /// Removes saam.
        /// </summary>
        /// <param name="saam">saam</param>
        private void InternalRemoveSaam(SaamSettingsViewModel saam)
        {
            if (saam == null)
            {
                throw new ArgumentNullException(nameof(saam));
            }

            // Two removals of the same item within the 200 ms window both pass this check and
            // start two timers. The second Remove then finds nothing to remove.
            if (!_activeSaams.Contains(saam))
            {
                Logger.Write.Warn(String.Format("Saam {0} could not be removed because it's not displayed.", saam.Id));
                return;
            }

            // Flagged first, so anything bound to IsDeleting can react while the item is still in
            // the list.
            saam.IsDeleting = true;

            // Delay is 300 / 1.5 = 200 ms, which is shorter than the 300 ms fade. The item to drop
            // travels in Tag, so the shared callback knows what to remove.
            var removeTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(FadeOutAnimationDuration / 1.5),
                Tag = new List<SaamSettingsViewModel> { saam },
            };
            removeTimer.Tick += RemoveSaamCallback;
            removeTimer.Start();
        }

        private void RemoveSaamCallback(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            if (timer == null)
            {
                throw new ArgumentException("Wrong type of argument.");
            }

            var savedValue = timer.Tag as IEnumerable<SaamSettingsViewModel>;

            // Stopped on its first tick, so each removal timer fires only once.
            timer.Stop();

            if (savedValue != null)
            {
                foreach (var saam in savedValue.ToList())
                {
                    // Remove returns false, without throwing, when the item is already gone.
                    var removeResult = _activeSaams.Remove(saam);
                }
            }
        }

        /// <summary>
        /// Removes saam by id.
        /// </summary>
        /// <param name="saamId">saam id</param>
        public void RemoveById(Guid saamId)
        {
            var action = new Action(() =>
            {
                // The filter runs at dequeue, so it also matches items added by operations queued
                // earlier. No match gives an empty list, and nothing happens.
                EnqueueRemoveSaam(() => _activeSaams.Where(item => item.Id == saamId).ToList());
            });

            Invoke(action);
        }

        /// <summary>
        /// Removes saam by commandName.
        /// </summary>
        /// <param name="commandName">command name</param>
        public void RemoveByCommandName(string commandName)
        {
            var action = new Action(() =>
            {
                // Matches every displayed item whose CommandName equals commandName, so one call
                // can remove several Saams.
                EnqueueRemoveSaam(() => _activeSaams.Where(item => item.CommandName == commandName).ToList());
            });

            Invoke(action);
        }

        /// <summary>
        /// Invokes code to make sure it is executed inside dispatcher
        /// </summary>
        /// <param name="action">action</param>
        private void Invoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // On the dispatcher thread the action runs inline. From any other thread,
            // Dispatcher.Invoke blocks the caller until the action has finished.
            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        private void OnDoNotShowCheckBoxClick(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as System.Windows.Controls.CheckBox;
            var saam = checkBox?.DataContext as SaamSettingsViewModel;

            if (saam == null)
            {
                Logger.Write.Warn("Saam event handler functionality could not be invoked due to invalid markup.");
                return;
            }

            try
            {
                // Checked stores 1, which suppresses the Saam. Unchecked or indeterminate stores
                // 0. Only later adds read the value back, not the Saam already shown.
                int isSuppressed = checkBox.IsChecked == true ? 1 : 0;
                RegistryHelper.SetRegistryValueEx(
                    "HKEY_CURRENT_USER\\Software\\NormeRex\\NormeRex Desktop\\Analysis\\SAAM",
                    saam.Id.ToString(),
                    isSuppressed,
                    Microsoft.Win32.RegistryValueKind.DWord);
                return;
            }
            catch (System.Security.SecurityException) // We're most likely running on a host that doesn't permit registry access at all.
            {
                Logger.Write.Error("Current user has no permissions to access the registry!");
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                Logger.Write.Error("Current user has no permissions to access the registry!");
                throw;
            }
        }

        private void OnCloseSaam(object sender, RoutedEventArgs e)
        {
            // The sender must be a FrameworkElement whose DataContext is a view model with
            // CanClose set. Anything else throws from this click handler.
            var element = sender as FrameworkElement;
            if (element == null)
            {
                throw new ArgumentException("The argument must be SaamSettings type!");
            }

            var saam = element.DataContext as SaamSettingsViewModel;
            if (saam == null)
            {
                throw new InvalidCastException("Can't get reference on SaamSettings!");
            }

            if (!saam.CanClose)
            {
                throw new ArgumentException("Uncloseable SAAM can't be closed!");
            }

            // Closes directly rather than through _operationQueue, so a click removes the item
            // without waiting for queued operations.
            InternalRemoveSaam(saam);
        }

        private enum OperationType
        {
            Add = 0,
            Remove = 1,
        }
    }
}
