/*
 * A text control hands both its Text and its Click command, together with TextBlockInstance, to
 * MultiStyleParcer.TryParse. A change to either property reparses the current text with the
 * current command. Whichever property is set last therefore decides the final content, and both
 * values are always applied together.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SetupWPF.Component
{
    public partial class MultiColorTextBlock
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(MultiColorTextBlock),
                new FrameworkPropertyMetadata(string.Empty, OnTextPropertyChanged));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void OnTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is not MultiColorTextBlock textControl) return;

            var newValue = (string)e.NewValue;
            // An unchanged value skips reparsing.
            if (e.NewValue == e.OldValue) return; 
            
            // Click is null until a command is assigned, so text set first is parsed without a
            // command and parsed again once Click changes.
            MultiStyleParcer.TryParse(newValue, textControl.TextBlockInstance, textControl.Click);
        }
        
        public static readonly DependencyProperty ClickProperty =
            DependencyProperty.Register("Click", typeof(ICommand), typeof(MultiColorTextBlock),
                new FrameworkPropertyMetadata(null, OnClickPropertyChanged));
        
        public ICommand Click
        {
            get => (ICommand)GetValue(ClickProperty);
            set => SetValue(ClickProperty, value);
        }

        private static void OnClickPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is not MultiColorTextBlock textControl) return;

            var newValue = (ICommand)e.NewValue;
            if (e.NewValue == e.OldValue) return; 
            
            // Text defaults to an empty string, so a command set before any text is parsed with
            // empty text.
            MultiStyleParcer.TryParse(textControl.Text, textControl.TextBlockInstance, newValue);
        }

        public MultiColorTextBlock()
        {
            InitializeComponent();
        }
    }
}
