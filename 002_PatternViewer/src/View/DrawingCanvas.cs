/*
 * Provides a panel whose only content is two drawing layers, Visual and SelectedRowVisual, created
 * and registered as visual and logical children in the constructor. WPF reaches them through the
 * VisualChildrenCount and GetVisualChild overrides, so the index mapping and the fixed count must
 * stay in step with what AddVisual registers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PatternViewer.View
{
    /// <summary>
    /// A DrawingVisual subclass that adds no members of its own.
    /// </summary>
    public class MarkerVisual : DrawingVisual
    {

        public MarkerVisual()
            : base()
        { }
    }
    public class DrawingCanvas : Panel
    {
        public MarkerVisual Visual
        {
            get;
            set;
        }
        public MarkerVisual SelectedRowVisual
        {
            get;
            set;
        }
        public DrawingCanvas()
            : base()
        {
            this.Visual = new MarkerVisual();
            this.SelectedRowVisual = new MarkerVisual();
            this.AddVisual();
        }
        /// <summary>
        /// Index 0 gives Visual and every other index gives SelectedRowVisual, so SelectedRowVisual
        /// is the later child and renders over Visual.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if(index == 0)
                return Visual;
            return SelectedRowVisual;
        }
        protected override int VisualChildrenCount
        {
            get
            {
                // Fixed at two to match the two children registered in AddVisual.
                return 2;
            }
        }

        /// <summary>
        /// Both visual and logical registration are done for each layer, so WPF treats them as
        /// children of this panel for rendering and for the logical tree.
        /// </summary>
        private void AddVisual()
        {
            AddVisualChild(Visual);
            AddLogicalChild(Visual);
            AddVisualChild(SelectedRowVisual);
            AddLogicalChild(SelectedRowVisual);
        }
        private void DeleteVisual()
        {
            RemoveVisualChild(Visual);
            RemoveLogicalChild(Visual);
            RemoveVisualChild(SelectedRowVisual);
            RemoveLogicalChild(SelectedRowVisual);
        }

    }
}
