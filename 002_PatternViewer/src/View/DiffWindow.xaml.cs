/*
 * Hosts two DiffView panes side by side. The left pane fills both from two row collections and
 * their diff results, and each pane's vertical offset is forwarded to the other to keep them in
 * step. Keyboard focus decides SelectedView and which title is bold. SelectedView then supplies
 * the current row for the status bar and the target of the copy command. The status bar shows
 * either a highlighted row in that row's own colors or the selected pane's current row on the
 * skin's status bar brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PatternViewer.Model;
using PatternViewer.Helper;

namespace PatternViewer.View {
    public partial class DiffWindow : Window, IStatusConsumer {
        /// <summary>
        /// view1 is the left pane inside border1 and view2 the right one inside border2; both are
        /// set once in the constructor.
        /// </summary>
        DiffView view1;
        DiffView view2;

        public DiffWindow(DiffRowCollection ds1, DiffRowCollection ds2, DiffResult dr1, DiffResult dr2, string title1, string title2) {
            InitializeComponent();

            // One handler serves both borders and tells them apart by sender.
            border1.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(border_IsKeyboardFocusWithinChanged);
            border2.IsKeyboardFocusWithinChanged += new DependencyPropertyChangedEventHandler(border_IsKeyboardFocusWithinChanged);

            DataContext = this;
            view1 = new DiffView();
            view1.HorizontalAlignment = HorizontalAlignment.Stretch;
            view1.VerticalAlignment = VerticalAlignment.Stretch;
            border1.Child = view1;
            // view1 is hooked before Diff but view2 only after it, so view2's scroll changes made
            // while Diff fills it are not echoed back to view1.
            view1.VerticalScrollChangedEvent += new VerticalScrollChanged(PatternViewBase_VerticalScrollChangedEvent);

            view2 = new DiffView();
            view2.HorizontalAlignment = HorizontalAlignment.Stretch;
            view2.VerticalAlignment = VerticalAlignment.Stretch;
            border2.Child = view2;

            Title1.Text = title1;
            Title2.Text = title2;

            view1.grid.Margin = new Thickness(2);
            view2.grid.Margin = new Thickness(2);
            view1.grid.BorderThickness = new Thickness(1, 0, 1, 1);
            view2.grid.BorderThickness = new Thickness(1, 0, 1, 1);

            // view1 fills both panes and is given view2 as its partner.
            view1.Diff(ds1, ds2, dr1, dr2, view2);

            view2.VerticalScrollChangedEvent += new VerticalScrollChanged(PatternViewBase_VerticalScrollChangedEvent);
        }

        /// <summary>
        /// Registered as a dependency property, so bindings against the window, which is its own
        /// DataContext, get change notification for it.
        /// </summary>
        public static readonly DependencyProperty SelectedViewProperty =
                DependencyProperty.Register("SelectedView", typeof(DiffView), typeof(DiffWindow));

        DiffView SelectedView {
            get { return (DiffView)GetValue(SelectedViewProperty); }
            set { SetValue(SelectedViewProperty, value); }
        }

        /// <summary>
        /// Passing null makes the status bar fall back to the selected pane's current row.
        /// </summary>
        private void OnStatusUpdated(object sender, DataTransferEventArgs args) {
            OnStatusChange(null);
        }

        /// <summary>
        /// The sender is ignored; only the given row decides what is shown.
        /// </summary>
        public void DisplayHighlightStatus(PatternViewStatus sender, RowModel row) {
            OnStatusChange(row);
        }

        /// <summary>
        /// There are three cases. A given row is shown in its own background and foreground.
        /// Without one, the selected pane's current row is shown in black on the skin's status bar
        /// brush. With neither, both texts are hidden and only the brush is reset.
        /// </summary>
        private void OnStatusChange(RowModel row) {
            if (row != null) {
                txtCurrentRowStatus.Visibility = Visibility.Hidden;
                txtHighlightRowStatus.Visibility = Visibility.Visible;
                statusBorder.Background = BrushHelper.GetBrush(row.Background);
                txtHighlightRowStatus.Foreground = BrushHelper.GetBrush(row.Foreground);
                DisplayStatus(row, txtHighlightRowStatus);
            } else {
                if (SelectedView != null && SelectedView.Status.CurrentRow != null) {
                    txtHighlightRowStatus.Visibility = Visibility.Hidden;
                    txtCurrentRowStatus.Visibility = Visibility.Visible;
                    statusBorder.Background = (Brush)FindResource(new ComponentResourceKey(typeof(Odyssey.Controls.Skins), "StatusBarBgBrush"));
                    txtCurrentRowStatus.Foreground = Brushes.Black;
                    DisplayStatus(SelectedView.Status.CurrentRow, txtCurrentRowStatus);
                } else {
                    statusBorder.Background = (Brush)FindResource(new ComponentResourceKey(typeof(Odyssey.Controls.Skins), "StatusBarBgBrush"));
                    txtCurrentRowStatus.Visibility = Visibility.Hidden;
                    txtHighlightRowStatus.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Builds a fresh document each time, holding the first two cells joined by a space, so
        /// cells "a" and "b" show as "a b". A null row leaves it empty, and rows need at least two
        /// cells.
        /// </summary>
        private void DisplayStatus(RowModel row, RichTextBox tb) {
            FlowDocument d = new FlowDocument();
            Paragraph p = new Paragraph();
            d.Blocks.Add(p);
            if (row != null) {
                Run r = new Run(row.Cells[0] + " " + row.Cells[1]);
                p.Inlines.Add(r);
            }

            tb.Document = d;
        }

        /// <summary>
        /// Runs on both focus gain and loss and sets SelectedView to the sender's pane either way,
        /// so after focus leaves both panes it still names the last pane involved. Both title
        /// weights are recomputed from the borders' current state.
        /// </summary>
        void border_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e) {
            Border b = (Border)sender;
            SelectedView = (DiffView)b.Child;

            Title1.FontWeight = border1.IsKeyboardFocusWithin ? FontWeights.Bold : FontWeights.Normal;
            Title2.FontWeight = border2.IsKeyboardFocusWithin ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Forwards the offset to the other pane, e.g. scrolling view1 to 40 sets view2 to 40.
        /// </summary>
        void PatternViewBase_VerticalScrollChangedEvent(object sender, int verticalOffset) {
            PatternViewBase p = (PatternViewBase)sender;
            if (p == view1) {
                view2.SetVerticalScrollOffset(verticalOffset);
            } else {
                view1.SetVerticalScrollOffset(verticalOffset);
            }
        }

        private void OnDiff(object sender, ExecutedRoutedEventArgs e) {
        }

        private void OnCopyDiffRows(object sender, ExecutedRoutedEventArgs e) {
            // From inside a pane e.Source is the pane's grid, not the pane, so the pane that last
            // had the focus is used; before any pane had it, the left one.
            DiffView view = SelectedView ?? view1;
            view.CopyDiffRows();
        }
    }
}
