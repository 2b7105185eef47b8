using System;
using System.Windows;
using System.Windows.Controls;

namespace evdaro.Wpf
{
    /// <summary>
    /// Builds a DataTemplate from code: each item shown through it gets the element the factory
    /// creates at that moment.
    /// </summary>
    public static class TemplateGenerator
    {
        public static DataTemplate CreateDataTemplate(Func<object> factory)
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            var frameworkElementFactory = new FrameworkElementFactory(typeof(TemplateGeneratorControl));
            frameworkElementFactory.SetValue(TemplateGeneratorControl.FactoryProperty, factory);

            var dataTemplate = new DataTemplate(typeof(DependencyObject));
            dataTemplate.VisualTree = frameworkElementFactory;
            return dataTemplate;
        }

        private sealed class TemplateGeneratorControl : ContentControl
        {
            internal static readonly DependencyProperty FactoryProperty = DependencyProperty.Register(
                "Factory", typeof(Func<object>), typeof(TemplateGeneratorControl),
                new PropertyMetadata(null, FactoryChanged));

            private static void FactoryChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
            {
                var control = (TemplateGeneratorControl)instance;
                var factory = (Func<object>)args.NewValue;
                control.Content = factory?.Invoke();
            }
        }
    }
}
