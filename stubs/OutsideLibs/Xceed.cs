// Stands in for the Extended WPF Toolkit's TimeSpanUpDown (Xceed.Wpf.Toolkit, xmlns
// http://schemas.xceed.com/wpf/xaml/toolkit): a text box that shows and edits a TimeSpan? Value
// and raises ValueChanged when it changes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class TimeSpanUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan?), typeof(TimeSpanUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(TimeSpanUpDown));

        public TimeSpan? Value
        {
            get { return (TimeSpan?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimeSpanUpDown box = (TimeSpanUpDown)d;
            TimeSpan? value = (TimeSpan?)e.NewValue;
            box.Text = value.HasValue ? value.Value.ToString(@"hh\:mm\:ss\.fff") : "";
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        // Typed text becomes the Value when the box loses focus or Enter is pressed; text that is
        // not a time puts the current Value back.
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            Commit();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                Commit();
            }
        }

        private void Commit()
        {
            TimeSpan ts;
            if (TimeSpan.TryParse(Text, out ts))
            {
                Value = ts;
            }
            else
            {
                Text = Value.HasValue ? Value.Value.ToString(@"hh\:mm\:ss\.fff") : "";
            }
        }
    }
}
