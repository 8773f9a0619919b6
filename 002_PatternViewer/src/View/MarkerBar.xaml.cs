/*
 * Thin marker strip for an IMarkable source. Draw has the markable render markers into the canvas
 * visual and fill markerPos, which maps a pixel row to its RowModel, and then draws a line at the
 * current row. Mouse handlers look pixels up in markerPos, with a small tolerance, to raise hover
 * and click events. A click away from any marker is scaled to a row index. Init hooks the canvas
 * mouse events after InitializeComponent creates the named elements, and Dispose unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PatternViewer.Helper;
using PatternViewer.Model;
namespace PatternViewer.View
{
    /// <summary>
    /// Contains a small, thin Canvas that you can draw on. Dispose on the MarkerBar is required
    /// </summary>
    public partial class MarkerBar : UserControl , IDisposable , IMarkerBar
    {


        public event OnMarkerClicked MarkerClicked;
        public event OnMarkerHover MarkerHover;
        private int MaxLines
        {
            get
            {
                // Rows shown by the markable's view; this is the denominator of every pixel-to-row
                // scaling below.
                return markable.View.VisibleRowCount;
            }
        }
        private int CurrentIndex
        {
            get
            {
                // -1 stands for no current item.
                if (markable.View.GlobalCurrentItem != null)
                    return markable.View.GlobalCurrentItem.DisplayIndex;
                else
                    return -1;
            }
        }

        private double ViewHeight
        {
            get
            {
                return MainCanvas.ActualHeight;
            }
        }
        private double ViewWidth
        {
            get
            {
                return MainCanvas.ActualWidth;
            }
        }


        /// <summary>
        /// Rebuilt on every Draw, so lookups always reflect the last drawing.
        /// </summary>
        private Dictionary<int, RowModel> markerPos = new Dictionary<int, RowModel>();
        private string bg;

        private IMarkable markable;
        public IMarkable Markable
        {
            get
            {
                return markable;
            }
        }
        /// <summary>
        /// Tracks whether the pointer is over a marker, so that MarkerHover(null, false) is raised
        /// only once, on leaving a marker.
        /// </summary>
        private bool onMarker = false;
        public MarkerBar(IMarkable markable)
        {
            this.markable = markable;
            InitializeComponent();
            Init();
        }
        /// <summary>
        /// Loads the image onto the menu button and copies the same source onto the button's ribbon
        /// tooltip.
        /// </summary>
        public void SetButtonImage(string imagePath)
        {
            buttonImage.Source = VisualHelper.GetImage(imagePath);
            Odyssey.Controls.RibbonToolTip toolTip = markerbarMenuButton.ToolTip as Odyssey.Controls.RibbonToolTip;
            toolTip.Image = buttonImage.Source;
        }
        private void SetButtonToolTipTitle(string title)
        {

            Odyssey.Controls.RibbonToolTip toolTip = markerbarMenuButton.ToolTip as Odyssey.Controls.RibbonToolTip;


            toolTip.Title = title;
        }
        private ContextMenu cm = null;
        public void SetContextMenu(ContextMenu menu)
        {
            cm = menu;
        }
        private void Init()
        {

            // The background string is kept so that GetInverseColor can derive the selection-line
            // colour from it later.
            bg = markable.Background;

            MainBorder.Background = BrushHelper.GetBrush(bg);
            MainCanvas.Background = BrushHelper.GetBrush(bg);


            MainCanvas.MouseDown += new MouseButtonEventHandler(MainCanvas_MouseDown);
            MainCanvas.MouseMove += new MouseEventHandler(MarkerBar_MouseMove);
            MainCanvas.MouseLeave += new MouseEventHandler(MainCanvas_MouseLeave);


        }
        void MainCanvas_MouseLeave(object sender, MouseEventArgs e)
        {

            if (MarkerHover != null && onMarker)
                MarkerHover(null, false);
            onMarker = false;
        }
        public void Dispose()
        {
            MainCanvas.MouseDown -= new MouseButtonEventHandler(MainCanvas_MouseDown);
            MainCanvas.MouseMove -= new MouseEventHandler(MarkerBar_MouseMove);
            MainCanvas.MouseLeave -= new MouseEventHandler(MainCanvas_MouseLeave);
        }
        /// <summary>
        /// Rounds y, then tries the exact pixel, one and two pixels above, and one below, in that
        /// order. For example, 10.4 checks 10, 9, 8, then 11. The guards keep the upward checks
        /// from using negative keys.
        /// </summary>
        private RowModel GetMarker(double y1)
        {

            int y = (int)(Math.Round(y1));

            if (markerPos.ContainsKey(y))
                return markerPos[y];
            else if (y > 0 && markerPos.ContainsKey(y - 1))
                return markerPos[y - 1];
            else if (y > 1 && markerPos.ContainsKey(y - 2))
                return markerPos[y - 2];
            else if (markerPos.ContainsKey(y + 1))
                return markerPos[y + 1];
            else
                return null;
        }


        private void MarkerBar_MouseMove(object sender, MouseEventArgs re)
        {

            // Over a marker the cursor becomes a hand and hover is raised on every move. Off a
            // marker it reverts to an arrow.
            Point mousePos = re.GetPosition(MainCanvas);
            var marker = GetMarker(mousePos.Y);
            if (marker != null)
            {
                this.Cursor = System.Windows.Input.Cursors.Hand;
                onMarker = true;
                if (MarkerHover != null)
                    MarkerHover(marker, true);
            }
            else
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                if (MarkerHover != null && onMarker)
                    MarkerHover(null, false);
                onMarker = false;
            }
        }

        private void MainCanvas_MouseDown(object sender, MouseButtonEventArgs re)
        {
            Point mousePos = re.GetPosition(MainCanvas);
            double click = mousePos.Y;
            var marker = GetMarker(click);
            if (marker != null)
            {

                // A click on a marker reports that row's DisplayIndex and skips the proportional
                // mapping below.
                if (MarkerClicked != null)
                    MarkerClicked(marker.DisplayIndex);
                return;
            }
            // Scales the click to a row: on a 200-pixel canvas showing 1000 rows, a click at y=50
            // gives 50*1000/200 = 250.
            double doubleIndex = click * MaxLines / MainCanvas.ActualHeight;
            int index = (int)(Math.Round(doubleIndex));
            if (MarkerClicked != null)
                MarkerClicked(index);
        }


        private bool CanDraw()
        {
            // While the control has no height, pixel positions would all collapse, so Draw does
            // nothing.
            return RenderSize.Height != 0;
        }




        /// <summary>
        /// Inverse of the click mapping: row 250 of 1000 on a 200-pixel canvas lands at
        /// 250*200/1000 = 50.
        /// </summary>
        public int GetSelectedRowMarkerPos(int index)
        {
            double position = index * MainCanvas.ActualHeight / MaxLines;
            return (int)Math.Round(position);
        }
        public void DrawSelection()
        {
            // The old selection line is cleared first, so none stays when no line is drawn below.
            MainCanvas.SelectedRowVisual.RenderOpen().Close();

            // No line is drawn when there is no current item or its display index is negative; the
            // earlier clear leaves the strip empty.
            RowModel currentRow = markable.View.GlobalCurrentItem;
            if (currentRow == null)
                return;
            int displayIndex = currentRow.DisplayIndex;
            if (displayIndex < 0)
                return;

            DrawingVisual drawingVisual = MainCanvas.SelectedRowVisual;

            using (DrawingContext dc = drawingVisual.RenderOpen())
            {

                int y = GetSelectedRowMarkerPos(displayIndex);
                Point p = new Point(0, y);
                Point p2 = new Point(MainCanvas.ActualWidth, y);
                // A one-pixel line across the full canvas width, in a colour chosen to contrast
                // with the background.
                Pen pen = new Pen(GetInverseColor(), 1);

                dc.DrawLine(pen, p, p2);
            }
        }

        public int GetMarkerPos(int index)
        {
            double position = index * ViewHeight / MaxLines;
            return (int)Math.Round(position);
        }

        /// <summary>
        /// Markers are rendered first and the selection line afterwards, onto its own visual. The
        /// count returned by markable.Draw feeds the tooltip text.
        /// </summary>
        public void Draw() {

            if (!CanDraw()) return;


            markerPos.Clear();



            DrawingVisual drawingVisual = MainCanvas.Visual;
            markerPos.Clear();

            int markerCount = 0;
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                // The map and the drawing context are handed to the markable, which both paints
                // and records pixel-to-row entries.
                markerCount = markable.Draw(markerPos, dc, 3, (int)MainCanvas.ActualWidth - 4);
            }
            DrawSelection();

            {
                Odyssey.Controls.RibbonToolTip toolTip = markerbarMenuButton.ToolTip as Odyssey.Controls.RibbonToolTip;
                if (toolTip != null)
                {
                    SetButtonToolTipTitle(markable.ToolTipTitle);

                    var description = markable.ToolTipDescription;
                    // Without a description the tooltip shows only the count, e.g. "12 Row(s)".
                    // Otherwise the description comes first, then a line break and the count.
                    if (description == null)
                        toolTip.Description = markerCount + " Row(s)";
                    else
                        toolTip.Description = description + "\r\n" + markerCount + " Row(s)";
                }
            }

        }

        /// <summary>
        /// Picks red, green or blue from the background's channels. For a background of
        /// (200,100,50), G&lt;R selects green, then B&lt;G selects blue. For (50,100,200) neither
        /// test passes, so the line stays red. Any background whose channels sum to under 150 also
        /// gets red.
        /// </summary>
        private Brush GetInverseColor()
        {
            SolidColorBrush sb = (SolidColorBrush)BrushHelper.GetBrush(bg);
            Color c = sb.Color;
            Color clr = Colors.Red;
            if (c.G < c.R)
            {
                clr = Colors.Green;
                if (c.B < c.G)
                {
                    clr = Colors.Blue;

                }
            }
            else
            {
                if (c.B < c.R)
                {
                    clr = Colors.Blue;
                }
            }
            int bri = c.R + c.G + c.B;
            if (bri < 150)
                clr = Colors.Red;

            return BrushHelper.GetBrush(clr.ToString());
        }



        /// <summary>
        /// Does nothing until SetContextMenu has supplied a menu; otherwise the menu opens to the
        /// left of the clicked button.
        /// </summary>
        private void ContextButton_Click(object sender, RoutedEventArgs e)
        {
            if (cm == null)
                return;
            cm.PlacementTarget = (Button)sender;
            cm.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            cm.IsOpen = true;
        }
        private void EnableCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Marker pixel positions scale with ActualHeight, so every resize needs a full redraw.
        /// </summary>
        private void MainCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Draw();
        }
        /// <summary>
        /// Moves the menu button to the given top offset on its canvas and redraws the strip.
        /// </summary>
        public void OnScroll(double top)
        {
            markerbarMenuButton.SetValue(Canvas.TopProperty, top);
            Draw();
        }
    }
}
