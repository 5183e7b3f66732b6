/*
 * A WPF control that shows SAAM notifications in a list bound to an observable collection. Public
 * entry points may be called from any thread, and InvokeOnDispatcher marshals their work to the UI
 * thread before the collection is touched. Adding skips SAAMs the user has suppressed, using a
 * stored boolean per notification id, and skips ids that are already shown. Removal first marks
 * the view model as deleting. It then removes the item at once when animations are off, or after a
 * one-shot 200 ms DispatcherTimer otherwise. The do-not-show checkbox writes the same stored flag
 * that the suppression check reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Saam;

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Interaction logic for SaamHostControl.xaml
    /// </summary>
    public partial class SaamHostControl : ISaamHostControl
    {
        /// <summary>
        /// Milliseconds applied to both children of the fade-in storyboard, unless AnimationOff is
        /// set.
        /// </summary>
        private const double FadeInAnimationDuration = 300; //300 ms.
        private const double FadeOutAnimationDuration = 300; //300 ms.
        /// <summary>
        /// Backs _SaamsList.ItemsSource; change it only on the dispatcher thread, because its
        /// change notifications drive the bound list.
        /// </summary>
        private readonly ObservableCollection<SaamSettingsViewModel> saams;
        private bool animationOff;

        public SaamHostControl()
        {
            InitializeComponent();

            saams = new ObservableCollection<SaamSettingsViewModel>();
            _SaamsList.ItemsSource = saams;
        }

        /// <summary>
        /// These are resolved on every access and yield null when no container is found, so
        /// Storage, SaamSettings and Log can all be null.
        /// </summary>
        private IDependencyContainer Container => this.GetContainer();
        private IPrimitiveStorage Storage => Container?.Resolve<IPrimitiveStorage>();
        private IPrimitiveLocation SaamSettings => Storage?.User.MAD.Saam();
        private ILog Log => Container?.Resolve<ILog>();

        public bool AnimationOff
        {
            get => animationOff;
            // Setting the flag also rewrites the storyboard durations, so the change applies to
            // animations started afterwards.
            set
            {
                animationOff = value;
                UpdateAnimationDurations();
            }
        }

        /// <summary>
        /// Sets both children of each storyboard to zero when AnimationOff is true, else to 300 ms.
        /// The casts throw unless the first two children of each storyboard are DoubleAnimations.
        /// </summary>
        private void UpdateAnimationDurations()
        {
            var fadeInAnimation = Resources["SaamFadeInAnimation"] as Storyboard;
            if (fadeInAnimation is not null)
            {
                ((DoubleAnimation)fadeInAnimation.Children[0]).Duration =
                    new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeInAnimationDuration));
                ((DoubleAnimation)fadeInAnimation.Children[1]).Duration =
                    new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeInAnimationDuration));
            }

            var fadeOutAnimation = Resources["SaamFadeOutAnimation"] as Storyboard;
            if (fadeOutAnimation is not null)
            {
                ((DoubleAnimation)fadeOutAnimation.Children[0]).Duration =
                    new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeOutAnimationDuration));
                ((DoubleAnimation)fadeOutAnimation.Children[1]).Duration =
                    new Duration(AnimationOff ? TimeSpan.Zero : TimeSpan.FromMilliseconds(FadeOutAnimationDuration));
            }
        }

        public void EnqueueAddSaam(SaamSettings saam)
        {
            // Null is rejected on the calling thread before marshalling, so the exception reaches
            // the caller directly.
            if (saam == null)
            {
                throw new ArgumentNullException("saam");
            }

            InvokeOnDispatcher(() => AddSaam(new SaamSettingsViewModel(saam)));
        }

        private void AddSaam(SaamSettingsViewModel saam)
        {
            if (IsSuppressed(saam))
            {
                Log.Info($"The SAAM {saam.NotificationKind.Id} is suppressed and will not be displayed.", LogCategories.Saam);
                return;
            }

            // Duplicates are judged only by NotificationKind.Id, so a second SAAM of the same kind
            // is dropped even if its message differs.
            if (saams.Any(displayed => displayed.NotificationKind.Id == saam.NotificationKind.Id))
            {
                Log.Info($"The SAAM {saam.NotificationKind.Id} is already displayed.", LogCategories.Saam);
                return;
            }

            // Wraps the item again, so the collection holds a new view model and not the one
            // passed in.
            saams.Add(new SaamSettingsViewModel(saam));
        }

        /// <summary>
        /// Only suppressible SAAMs consult storage. The flag is read under the id string and
        /// defaults to false when storage is missing.
        /// </summary>
        private bool IsSuppressed(SaamSettingsViewModel saam)
        {
            if (!saam.CanSuppress)
            {
                return false;
            }

            try
            {
                return SaamSettings?.GetBool(saam.NotificationKind.Id.ToString(), false) ?? false;
            }
            catch (Exception ex)
            {
                // Permission errors are logged. Every failure counts as not suppressed, so the
                // SAAM is still shown.
                if (ex is UnauthorizedAccessException || ex is System.Security.SecurityException)
                {
                    Log.Error("Current user has no permissions to access the registry!", LogCategories.Saam);
                }

                return false;
            }
        }

        public void Remove(Guid saamId)
        {
            InvokeOnDispatcher(() => RemoveById(saamId));
        }
        private void RemoveById(Guid saamId)
        {
            // ToArray takes a snapshot first, because with AnimationOff the removal edits saams
            // directly and would break a live enumeration.
            var saamsToRemove = saams
                .Where(displayed => displayed.NotificationKind.Id == saamId)
            .ToArray();

            RemoveSaams(saamsToRemove);
        }

        public void RemoveGroup(string saamGroupName)
        {
            InvokeOnDispatcher(() => RemoveByGroup(saamGroupName));
        }
        private void RemoveByGroup(string groupName)
        {
            var saamsToRemove = saams
                .Where(saam => saam.NotificationKind.Groups?.Contains(groupName) ?? false)
            .ToArray();

            RemoveSaams(saamsToRemove);
        }

        private void RemoveSaams(IReadOnlyList<SaamSettingsViewModel> saamsToRemove)
        {
            foreach (var saam in saamsToRemove)
            {
                RemoveSaam(saam);
            }
        }

        private void RemoveSaam(SaamSettingsViewModel saam)
        {
            if (saam == null)
            {
                throw new ArgumentNullException("saam");
            }

            if (!saams.Contains(saam))
            {
                Log.Warn($"Saam {saam.NotificationKind.Id} could not be removed because it's not displayed.", LogCategories.Saam);
                return;
            }

            // Set before removal so the bound item can react through PropertyChanged while it is
            // still in the list.
            saam.IsDeleting = true;

            if (AnimationOff)
            {
                saams.Remove(saam);
            }
            else
            {
                // Each removal gets its own timer, with the view model carried in Tag for the
                // callback to recover.
                var timer = CreateRemoveTimer(saam);
                timer.Tick += RemoveSaamCallback;
                timer.Start();
            }
        }

        private void RemoveSaamCallback(object sender, EventArgs e)
        {
            if (!(sender is DispatcherTimer timer))
            {
                throw new ArgumentException("Wrong type of argument.");
            }

            var saam = timer.Tag as SaamSettingsViewModel;

            // Unsubscribing and stopping make the timer fire only once; otherwise it would tick
            // every 200 ms.
            timer.Tick -= RemoveSaamCallback;
            timer.Stop();

            if (saam == null)
            {
                return;
            }

            // If the item is already gone, Collection.Remove just returns false.
            saams.Remove(saam);
        }

        private DispatcherTimer CreateRemoveTimer(SaamSettingsViewModel saam)
        {
            return new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(200),
                Tag = saam
            };
        }

        /// <summary>
        /// Runs the action directly on the dispatcher thread. Otherwise Dispatcher.Invoke blocks
        /// the caller until the action finishes, and exceptions from the action come back to the
        /// caller.
        /// </summary>
        private void InvokeOnDispatcher(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }

            return;
        }

        /// <summary>
        /// Stores the checkbox state as the suppression flag that IsSuppressed reads; an
        /// indeterminate (null) IsChecked stores false. Unlike the read path, a storage error is
        /// rethrown after logging.
        /// </summary>
        private void OnDoNotShowCheckBoxClick(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;

            var saam = checkBox?.DataContext as SaamSettingsViewModel;
            if (saam == null)
            {
                return;
            }

            try
            {
                SaamSettings.SetBool(saam.NotificationKind.Id.ToString(), checkBox.IsChecked.GetValueOrDefault());
            }
            catch (Exception ex)
            {
                if (ex is UnauthorizedAccessException || ex is System.Security.SecurityException)
                {
                    Log.Error("Current user has no permissions to access the registry!", LogCategories.Saam);
                }

                throw;
            }
        }

        /// <summary>
        /// Ignores senders that are not buttons and rows without a SAAM view model. Closing a SAAM
        /// whose CanClose is false throws.
        /// </summary>
        private void OnCloseSaam(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button))
            {
                return;
            }

            if (!(button.DataContext is SaamSettingsViewModel saam))
            {
                return;
            }

            if (saam.CanClose == false)
            {
                throw new ArgumentException("Uncloseable SAAM can't be closed!");
            }

            RemoveSaam(saam);
        }
    }
}
