/*
 * Base class of Rectangle3D. It adds an Id, a numeric ReallyHeight and a Scale as plain
 * properties, plus IsFlashing, IsCrossed and RelatedLocationX/Y as dependency properties. None of
 * these registrations has a change callback, so setting them here does not redraw anything by
 * itself.
 */
using System.Windows;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    public class Shape3D:ModelVisualBase
    {
        public Shape3D()
        {

        }


        /// <summary>
        /// Virtual, so a subclass may compute it. Rectangle3D shows it in its tooltip when
        /// HoverText is empty.
        /// </summary>
        public virtual double ReallyHeight { get; set; }

        /// <summary>
        /// Rectangles looks plates up again by Id; the ids it assigns are positive and unique
        /// within one grid.
        /// </summary>
        public uint Id { get; set; }

        public static readonly DependencyProperty IsFlashingProperty =
                   DependencyProperty.Register("IsFlashing", typeof(bool), typeof(NormeRex.Desktop.PlateControl.Control3D.Elements.NumericPlate), new PropertyMetadata(false));

        public static readonly DependencyProperty IsCrossedProperty =
            DependencyProperty.Register("IsCrossed", typeof(bool), typeof(Shape3D), new PropertyMetadata(false));

        public static readonly DependencyProperty RelatedLocationXProperty =
            DependencyProperty.Register("RelatedLocationX", typeof(double), typeof(Shape3D), new PropertyMetadata(0.0));

        public static readonly DependencyProperty RelatedLocationYProperty =
            DependencyProperty.Register("RelatedLocationY", typeof(double), typeof(Shape3D), new PropertyMetadata(0.0));

        public bool IsFlashing
        {
            get { return (bool)GetValue(IsFlashingProperty); }
            set { SetValue(IsFlashingProperty, value); }
        }

        public bool IsCrossed
        {
            get { return (bool)GetValue(IsCrossedProperty); }
            set { SetValue(IsCrossedProperty, value); }
        }

        public double RelatedLocationX
        {
            get { return (double)GetValue(RelatedLocationXProperty); }
            set { SetValue(RelatedLocationXProperty, value); }
        }

        public double RelatedLocationY
        {
            get { return (double)GetValue(RelatedLocationYProperty); }
            set { SetValue(RelatedLocationYProperty, value); }
        }

        /// <summary>
        /// A plain property, not a dependency property, so unlike Scene3D.Scale it cannot be a
        /// binding target.
        /// </summary>
        public virtual double Scale { get; set; }
    }
}
