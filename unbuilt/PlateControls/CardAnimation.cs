    /*
     * Animates a card's RotatableModel from its current offsets and rotations to target values,
     * all six changes running as one Storyboard. The constructor sets default targets of 0 and a
     * duration taken from the plate settings. Callers may change some targets through the
     * properties, then call BuildAnimations, which links each DoubleAnimation to a model property
     * and records the model's current values as start points.
     */
    namespace PlateControls
    {
        using System;
        using System.Runtime.CompilerServices;
        using System.Windows;
        using System.Windows.Controls;
        using System.Windows.Media.Animation;
        using System.Windows.Media.Effects;
        using System.Windows.Media.Media3D;
        using System.Windows.Media.TextFormatting;
        
        internal class CardAnimation : Storyboard
        {
            private RotatableModel model;
            private string targetName;
            /// <summary>
            /// Settings are read with the current culture; only ReportInterval is used here, as
            /// milliseconds.
            /// </summary>
            private PlateSettings settings = new PlateSettings(System.Globalization.CultureInfo.CurrentCulture);
            private DoubleAnimation offsetXAnimation = new DoubleAnimation();
            private DoubleAnimation offsetYAnimation = new DoubleAnimation();
            private DoubleAnimation offsetZAnimation = new DoubleAnimation();
            private DoubleAnimation rotateXAnimation = new DoubleAnimation();
            private DoubleAnimation rotateYAnimation = new DoubleAnimation();
            private DoubleAnimation rotateZAnimation = new DoubleAnimation();
            
            public CardAnimation(RotatableModel model, string name)
            {
                // Offsets and X rotation start with a target of 0, so a card whose targets are
                // never set animates back to the origin; the Y and Z rotation targets are set in
                // BuildAnimations instead.
                offsetXAnimation.To = new Nullable<double>(0);
                offsetYAnimation.To = new Nullable<double>(0);
                offsetZAnimation.To = new Nullable<double>(0);
                rotateXAnimation.To = new Nullable<double>(0);
                // The Duration is set here, before AddAnimation runs, because AddAnimation copies
                // it into each child.
                this.Duration = new Duration(TimeSpan.FromMilliseconds(settings.ReportInterval));
                targetName = name;
                this.model = model;
            }
            
            public double OffsetXTo
            {
                get
                {
                    return offsetXAnimation.To.Value;
                }
                set
                {
                    offsetXAnimation.To = new Nullable<double>(value);
                }
            }
            
            /// <summary>
            /// Only a getter exists, so the Y offset target always stays at the 0 set in the
            /// constructor.
            /// </summary>
            public double OffsetYTo
            {
                get
                {
                    return offsetYAnimation.To.Value;
                }
            }
            
            public double OffsetZTo
            {
                get
                {
                    return offsetZAnimation.To.Value;
                }
                set
                {
                    offsetZAnimation.To = new Nullable<double>(value);
                }
            }
            
            public double RotateXTo
            {
                get
                {
                    return rotateXAnimation.To.Value;
                }
                set
                {
                    rotateXAnimation.To = new Nullable<double>(value);
                }
            }
            
            public void BuildAnimations()
            {
                // Clearing first lets BuildAnimations be called again without adding duplicate
                // children for the same properties.
                this.Children.Clear();
                AddAnimation(offsetXAnimation, RotatableModel.OffsetXProperty);
                AddAnimation(offsetYAnimation, RotatableModel.OffsetYProperty);
                AddAnimation(offsetZAnimation, RotatableModel.OffsetZProperty);
                AddAnimation(rotateXAnimation, RotatableModel.RotateXProperty);
                AddAnimation(rotateYAnimation, RotatableModel.RotateYProperty);
                AddAnimation(rotateZAnimation, RotatableModel.RotateZProperty);
                // Start values are read from the model when this method runs, so it should be
                // called just before the storyboard begins. For example, if OffsetX is 40 and
                // OffsetXTo is 0, X moves from 40 to 0.
                offsetXAnimation.From = new Nullable<double>(model.OffsetX);
                offsetYAnimation.From = new Nullable<double>(model.OffsetY);
                offsetZAnimation.From = new Nullable<double>(model.OffsetZ);
                // Y and Z rotation have no setters and are reset to 0 on every build.
                rotateYAnimation.To = new Nullable<double>(0);
                rotateZAnimation.To = new Nullable<double>(0);
                rotateXAnimation.From = new Nullable<double>(model.RotateX);
                rotateYAnimation.From = new Nullable<double>(model.RotateY);
                rotateZAnimation.From = new Nullable<double>(model.RotateZ);
            }
            
            private void AddAnimation(DoubleAnimation animation, DependencyProperty property)
            {
                // The target is found by name rather than through the model field, which is only
                // used to read start values.
                Storyboard.SetTargetName(animation, this.targetName);
                Storyboard.SetTargetProperty(animation, new PropertyPath(property));
                // Giving every child the storyboard's duration makes all six changes finish
                // together.
                animation.Duration = this.Duration;
                this.Children.Add(animation);
            }
        }
    }
