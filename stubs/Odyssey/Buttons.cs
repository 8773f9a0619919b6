// Stand-in for the Odyssey WPF controls, written from PatternViewer's use of them: the ribbon's buttons
// and combo box, drawn with the standard WPF looks.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Odyssey.Controls.Ribbon.Interfaces;

namespace Odyssey.Controls
{
    public class RibbonButton : Button
    {
        /// <summary>
        /// Border thickness around a button's image (the split button draws its SmallImage inside it).
        /// </summary>
        public static readonly DependencyProperty ImageBorderThicknessProperty =
            DependencyProperty.RegisterAttached("ImageBorderThickness", typeof(Thickness), typeof(RibbonButton),
                new FrameworkPropertyMetadata(new Thickness(0)));

        public static void SetImageBorderThickness(DependencyObject obj, Thickness value)
        {
            obj.SetValue(ImageBorderThicknessProperty, value);
        }
    }

    public class RibbonToggleButton : ToggleButton
    {
    }

    public class RibbonComboBox : ComboBox
    {
    }

    /// <summary>
    /// A toggle button showing Content that opens the items in a drop-down. IsDropDownPressed tells whether
    /// it is open; setting it false, clicking a menu item or clicking elsewhere closes it. An empty one
    /// does not open. Data items get MenuItem containers with the item as Header.
    /// </summary>
    public class RibbonDropDownButton : ItemsControl
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(RibbonDropDownButton));

        public static readonly DependencyProperty IsDropDownPressedProperty =
            DependencyProperty.Register("IsDropDownPressed", typeof(bool), typeof(RibbonDropDownButton),
                new FrameworkPropertyMetadata(false, OnIsDropDownPressedChanged));

        static RibbonDropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonDropDownButton), new FrameworkPropertyMetadata(typeof(RibbonDropDownButton)));
        }

        public RibbonDropDownButton()
        {
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(delegate { IsDropDownPressed = false; }), true);
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public bool IsDropDownPressed
        {
            get { return (bool)GetValue(IsDropDownPressedProperty); }
            set { SetValue(IsDropDownPressedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ButtonBase button = GetTemplateChild("PART_Button") as ButtonBase;
            if (button != null) button.Click += delegate { if (!HasItems) IsDropDownPressed = false; };
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MenuItem();
        }

        static void OnIsDropDownPressedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue) return;
            foreach (object item in ((RibbonDropDownButton)d).Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null) menuItem.SetCurrentValue(MenuItem.IsSubmenuOpenProperty, false);
            }
        }
    }

    /// <summary>
    /// A button that executes Command, showing SmallImage and Content, next to an arrow that raises
    /// DropdownClicked and opens the items as a RibbonDropDownButton does.
    /// </summary>
    public class RibbonSplitButton : RibbonDropDownButton, IRibbonButton
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(RibbonSplitButton));

        public static readonly DependencyProperty SmallImageProperty =
            DependencyProperty.Register("SmallImage", typeof(ImageSource), typeof(RibbonSplitButton));

        public static readonly DependencyProperty LargeImageProperty =
            DependencyProperty.Register("LargeImage", typeof(ImageSource), typeof(RibbonSplitButton));

        static RibbonSplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonSplitButton), new FrameworkPropertyMetadata(typeof(RibbonSplitButton)));
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ImageSource SmallImage
        {
            get { return (ImageSource)GetValue(SmallImageProperty); }
            set { SetValue(SmallImageProperty, value); }
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)GetValue(LargeImageProperty); }
            set { SetValue(LargeImageProperty, value); }
        }

        public event OnDropdownClicked DropdownClicked;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ButtonBase arrow = GetTemplateChild("PART_Button") as ButtonBase;
            if (arrow != null) arrow.Click += delegate { if (DropdownClicked != null) DropdownClicked(); };
        }
    }
}
