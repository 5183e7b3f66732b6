/*
 * Splash window kept above other windows that the user can drag with the left mouse button. It
 * closes itself after an opacity fade-out.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NormeRex.Desktop.Explorer.Views
{
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            this.InitializeComponent();
            this.Topmost = true;
        }

        public void InvokeFadeOutClose()
        {
            Storyboard sb = new Storyboard();
            // Source defaults to X, so opacity follows the x values 2, 1, 0. The first segment
            // renders fully opaque and acts as a hold before the fade to 0.
            DoubleAnimationUsingPath da = new DoubleAnimationUsingPath
            {
                PathGeometry = PathGeometry.CreateFromGeometry(Geometry.Parse("M2,1 L1,1 L0,0"))
            };

            sb.Children.Add(da);
            Storyboard.SetTargetProperty(sb, new PropertyPath(OpacityProperty));
            Storyboard.SetTarget(sb, this);

            // Close runs only on completion, so the window stays visible until the fade ends.
            sb.Completed += (s, e) => {
                Close();
            };

            sb.Begin(this);
        }

        /// <summary>
        /// Lets the window be dragged by pressing anywhere on it.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
