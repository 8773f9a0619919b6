using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PatternViewer.View
{
    /// <summary>
    /// Text shown in a TextBlock that turns into a TextBox while IsInEditMode is set. Enter or
    /// focus loss ends editing; the TextBox writes Text as the user types.
    /// </summary>
    public class InplaceEdit : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(InplaceEdit),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(InplaceEdit),
            new PropertyMetadata(false, (d, e) => ((InplaceEdit)d).ShowMode()));

        TextBlock textBlock = new TextBlock();
        TextBox textBox = new TextBox();

        public InplaceEdit()
        {
            textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            textBox.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            textBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) IsInEditMode = false; };
            textBox.LostFocus += (s, e) => IsInEditMode = false;
            Content = textBlock;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        void ShowMode()
        {
            if (IsInEditMode)
            {
                Content = textBox;
                // The TextBox is focused once it is in the tree, so typing goes to it at once.
                Dispatcher.BeginInvoke(new System.Action(() => { textBox.Focus(); textBox.SelectAll(); }));
            }
            else
                Content = textBlock;
        }
    }
}
