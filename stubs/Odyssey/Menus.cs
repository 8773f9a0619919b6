// Stand-in for the Odyssey WPF controls, written from PatternViewer's use of them: the menu item and the
// tool tip.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Odyssey.Controls
{
    /// <summary>
    /// A menu item showing Image and Header. Its template holds the ToggleButton "PART_DropDown", the arrow
    /// that opens the sub-items (hidden when there are none).
    /// </summary>
    public class RibbonMenuItem : MenuItem
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(RibbonMenuItem));

        static RibbonMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonMenuItem), new FrameworkPropertyMetadata(typeof(RibbonMenuItem)));
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }

    /// <summary>
    /// A tool tip showing Image and Title above Description.
    /// </summary>
    public class RibbonToolTip : ToolTip
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(RibbonToolTip));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(RibbonToolTip));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(RibbonToolTip));

        static RibbonToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonToolTip), new FrameworkPropertyMetadata(typeof(RibbonToolTip)));
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
    }
}
