// Stand-in for the Odyssey WPF controls, written from PatternViewer's use of them: the ribbon, its tabs,
// groups and gallery, laid out plainly (no theming or animation).
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Odyssey.Controls
{
    /// <summary>
    /// Shows one header per RibbonTabItem; checking a header shows that tab and hides the others.
    /// </summary>
    public class RibbonBar : ItemsControl
    {
        Panel headers;
        RibbonTabItem current;

        static RibbonBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonBar), new FrameworkPropertyMetadata(typeof(RibbonBar)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            headers = GetTemplateChild("PART_Tabs") as Panel;
            ShowHeaders();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            ShowHeaders();
        }

        void ShowHeaders()
        {
            if (headers == null) return;
            headers.Children.Clear();
            var tabs = Items.OfType<RibbonTabItem>().ToList();
            if (!tabs.Contains(current)) current = tabs.FirstOrDefault();
            foreach (RibbonTabItem tab in tabs)
            {
                RadioButton header = new RadioButton();
                header.Content = tab.Title;
                header.Style = (Style)FindResource(ToolBar.RadioButtonStyleKey);
                header.Padding = new Thickness(10, 2, 10, 2);
                header.Checked += delegate
                {
                    current = tab;
                    foreach (RibbonTabItem t in tabs) t.Visibility = t == tab ? Visibility.Visible : Visibility.Collapsed;
                };
                headers.Children.Add(header);
                header.IsChecked = tab == current;
            }
        }
    }

    /// <summary>
    /// A tab of the ribbon: its groups side by side. RibbonBar shows the Title as the tab's header.
    /// </summary>
    public class RibbonTabItem : ItemsControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(RibbonTabItem));

        static RibbonTabItem()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(RibbonTabItem), new FrameworkPropertyMetadata(Layout.Row()));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    /// <summary>
    /// Its items in columns, the Title below them, and a launcher button (shown when ExecuteLauncher has
    /// a handler) that raises ExecuteLauncher.
    /// </summary>
    public class RibbonGroup : ItemsControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(RibbonGroup));

        static RibbonGroup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonGroup), new FrameworkPropertyMetadata(typeof(RibbonGroup)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public event RoutedEventHandler ExecuteLauncher;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ButtonBase launcher = GetTemplateChild("PART_Launcher") as ButtonBase;
            if (launcher == null) return;
            launcher.Visibility = ExecuteLauncher != null ? Visibility.Visible : Visibility.Collapsed;
            launcher.Click += delegate
            {
                if (ExecuteLauncher != null) ExecuteLauncher(this, new RoutedEventArgs());
            };
        }
    }

    /// <summary>
    /// A list box showing its items in a row; one item is selected.
    /// </summary>
    public class RibbonGallery : ListBox
    {
        static RibbonGallery()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(RibbonGallery), new FrameworkPropertyMetadata(Layout.Row()));
        }
    }

    static class Layout
    {
        internal static ItemsPanelTemplate Row()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanelTemplate template = new ItemsPanelTemplate(panel);
            template.Seal();
            return template;
        }
    }
}
