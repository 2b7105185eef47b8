// Stand-in for Transitionals.Controls.TransitionElement of the Transitionals library (not served by
// any package registry): a content host that fades each new content in. Only what the screens
// server uses (the Content it sets and clears).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Transitionals.Controls
{
    public class TransitionElement : ContentControl
    {
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(
            "Duration", typeof(TimeSpan), typeof(TransitionElement), new PropertyMetadata(TimeSpan.FromMilliseconds(500)));

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent is UIElement element)
            {
                element.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, new Duration(Duration)));
            }
        }
    }
}
