/*
 * Builds the tab header in code as a horizontal panel with a TextBlock for the header value and a
 * small "x" button. Clicking the button raises the bubbling CloseTab event from the tab, so a
 * parent can find which tab to close. A trigger bound to the tab's own ShowFocus property shows
 * the title in bold.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace CustomTab
{
    /// <summary>
    /// Tab whose header shows its Header string and a close button. The button raises
    /// CloseTabEvent with the tab as Source; ShowFocus shows the title in bold.
    /// </summary>
    public class CloseableTabItem : TabItem
    {
        public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent("CloseTab", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(CloseableTabItem));

        public static readonly DependencyProperty ShowFocusProperty = DependencyProperty.Register("ShowFocus", typeof(bool), typeof(CloseableTabItem),
            new PropertyMetadata(false));

        public CloseableTabItem()
        {
            FrameworkElementFactory title = new FrameworkElementFactory(typeof(TextBlock));
            // A Binding with no path takes the header value itself as the text, since the
            // template's data context is the Header.
            title.SetBinding(TextBlock.TextProperty, new Binding());
            title.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);
            title.Name = "title";
            FrameworkElementFactory close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(Button.ContentProperty, "x");
            close.SetValue(Button.PaddingProperty, new Thickness(3, 0, 3, 0));
            close.SetValue(Button.MarginProperty, new Thickness(6, 0, 0, 0));
            // Not focusable, so clicking close leaves keyboard focus where it was.
            close.SetValue(Button.FocusableProperty, false);
            close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                // The button's Click stops here, and the tab raises its own event with itself as
                // Source, so handlers receive the tab, not the button.
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
            }));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(title);
            panel.AppendChild(close);
            DataTemplate template = new DataTemplate() { VisualTree = panel };
            // The trigger binds to this tab directly because the template's data context is the
            // Header string, which has no ShowFocus; the setter reaches the TextBlock through its
            // name "title".
            DataTrigger focus = new DataTrigger() { Binding = new Binding("ShowFocus") { Source = this }, Value = true };
            focus.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeights.Bold, "title"));
            template.Triggers.Add(focus);
            HeaderTemplate = template;
        }

        public bool ShowFocus
        {
            get { return (bool)GetValue(ShowFocusProperty); }
            set { SetValue(ShowFocusProperty, value); }
        }
    }
}
