// Stand-in for the Extended WPF Toolkit's DateTimePicker: a text box that shows Value in
// FormatString and takes a typed date back into Value when it loses focus. It has no calendar.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        Custom
    }

    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, (d, e) => ((DateTimePicker)d).ShowValue()));

        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, (d, e) => ((DateTimePicker)d).ShowValue()));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// In this stub Format is ignored and the text always follows FormatString. In the Extended
        /// WPF Toolkit, FormatString applies only when Format is Custom, and the enum has further
        /// formats.
        /// </summary>
        public DateTimeFormat Format { get; set; }

        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            DateTime typed;
            if (FormatString != null && DateTime.TryParseExact(Text, FormatString, CultureInfo.CurrentCulture, DateTimeStyles.None, out typed)
                || DateTime.TryParse(Text, out typed))
            {
                Value = typed;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            Text = Value.HasValue ? Value.Value.ToString(FormatString) : string.Empty;
        }
    }
}
