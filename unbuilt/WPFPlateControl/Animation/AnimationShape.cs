/*
 * Builds one storyboard of height and rotation animations for plate shapes, adding children one
 * shape at a time through AddAnimationShape. Each call copies the current DoubleFrom, DoubleTo,
 * AngleYFrom, AngleYTo and OneDuration values into new DoubleAnimations. Set those properties
 * before each call, because later changes do not touch animations already added. Each animation
 * targets an element named by the shape's type name followed by its Id, and that name must be
 * registered in the name scope used when the storyboard begins.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using WPFPlateControl.Control3D;
using WPFPlateControl.Control3D.Elements;
using System.Windows.Media.Media3D;

namespace WPFPlateControl.Animation
{
    /// <summary>
    /// Обертка для анимаций фигур
    /// </summary>
    internal class AnimationShape : Storyboard
    {
        public AnimationShape()
        {
            // With Stop, the animated properties go back to their base values once the whole
            // storyboard finishes.
            FillBehavior = FillBehavior.Stop;
        }
        /// <summary>
        /// Starts at zero and is set back to zero after each shape is added. Every BeginTime is
        /// taken from it.
        /// </summary>
        private double startDelay;
        private double myDoubleTo;
        public double DoubleTo
        {
            get { return myDoubleTo; }
            set { myDoubleTo = value; }
        }
        private double myDoubleFrom;
        public double DoubleFrom
        {
            get { return myDoubleFrom; }
            set { myDoubleFrom = value; }
        }
        private double myAngleYTo;
        public double AngleYTo
        {
            get { return myAngleYTo; }
            set { myAngleYTo = value; }
        }
        private double myAngleYFrom;
        public double AngleYFrom
        {
            get { return myAngleYFrom; }
            set { myAngleYFrom = value; }
        }
        /// <summary>
        /// The length of each child animation in milliseconds. It is 0 until set.
        /// </summary>
        private int myOneDuration;
        public int OneDuration
        {
            get { return myOneDuration; }
            set { myOneDuration = value; }
        }
        /// <summary>
        /// </summary>
        /// <param name="obj">Фигура</param>
        public void AddAnimationShape(object obj)
        {
            // Types are matched exactly, so a subclass of any of the three plate types, or any
            // other object, adds nothing. A null obj throws on GetType.
            if (obj.GetType() == typeof(NumericPlate))
            {
                DoubleAnimation AnimationHeight = new DoubleAnimation();
                AnimationHeight.Duration = TimeSpan.FromMilliseconds(OneDuration);
                AnimationHeight.BeginTime = TimeSpan.FromMilliseconds(startDelay);
                NumericPlate test = (NumericPlate)obj;
                Storyboard.SetTargetName(AnimationHeight, test.GetType().Name + test.Id);
                Storyboard.SetTargetProperty(AnimationHeight, new PropertyPath(NumericPlate.heightProperty));

                // Only this branch turns NaN into 0. For example, DoubleFrom 3 with DoubleTo NaN
                // animates from 3 to 0, while the other branches pass NaN on unchanged.
                if (double.IsNaN(DoubleTo))
                    AnimationHeight.To = 0;
                else AnimationHeight.To = DoubleTo;
                if (double.IsNaN(DoubleFrom))
                    AnimationHeight.From = 0;
                else AnimationHeight.From = DoubleFrom;
                Children.Add(AnimationHeight);
                startDelay = 0L;
            }
            else if (obj.GetType() == typeof(XYPlate))
            {
                DoubleAnimation AnimationHeight = new DoubleAnimation();
                DoubleAnimation animationAngleX = new DoubleAnimation();

                AnimationHeight.Duration = TimeSpan.FromMilliseconds(OneDuration);
                animationAngleX.Duration = TimeSpan.FromMilliseconds(OneDuration);
                AnimationHeight.BeginTime = TimeSpan.FromMilliseconds(startDelay);
                animationAngleX.BeginTime = TimeSpan.FromMilliseconds(startDelay);
                XYPlate test = (XYPlate)obj;
                Storyboard.SetTargetName(AnimationHeight, test.GetType().Name + test.Id);
                Storyboard.SetTargetName(animationAngleX, test.GetType().Name + test.Id);
                Storyboard.SetTargetProperty(AnimationHeight, new PropertyPath(XYPlate.FactorProperty));
                // Both animations aim at the same named plate. This one runs the
                // Rectangle3D.rotateY property from AngleYFrom to AngleYTo, over the same time as
                // the factor.
                Storyboard.SetTargetProperty(animationAngleX, new PropertyPath(Rectangle3D.rotateY));
                AnimationHeight.To = DoubleTo;
                AnimationHeight.From = DoubleFrom;
                animationAngleX.To = AngleYTo;
                animationAngleX.From = AngleYFrom;
                Children.Add(AnimationHeight);
                Children.Add(animationAngleX);
                startDelay = 0L;
            }
            else if (obj.GetType() == typeof(XYZPlate))
            {
                DoubleAnimation AnimationHeight =new DoubleAnimation();
                AnimationHeight.Duration = TimeSpan.FromMilliseconds(OneDuration);
                AnimationHeight.BeginTime = TimeSpan.FromMilliseconds(startDelay);
                XYZPlate test = (XYZPlate)obj;
                Storyboard.SetTargetName(AnimationHeight, test.GetType().Name + test.Id);
                // Only the factor is animated for this type, so AngleYFrom and AngleYTo are
                // ignored.
                Storyboard.SetTargetProperty(AnimationHeight, new PropertyPath(XYZPlate.FactorProperty));
                AnimationHeight.To = DoubleTo;
                AnimationHeight.From = DoubleFrom;
                Children.Add(AnimationHeight);
                startDelay = 0L;
            }
        }
        
    }
}
