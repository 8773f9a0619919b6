// Stand-in for the Xceed DataGrid for WPF, written from the program's use of it: header row, data rows and cells.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// Shows one title per visible column; a click on a title sorts the grid by that column, and a
    /// right click opens the column chooser.
    /// </summary>
    public class ColumnManagerRow : Control
    {
        // The margin matches the frame around each DataRow.
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(1, 0, 1, 0) };

        public ColumnManagerRow()
        {
            AddLogicalChild(panel);
            AddVisualChild(panel);
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { panel }.GetEnumerator(); }
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index)
        {
            return panel;
        }

        internal void Fill(DataGridControl grid, IEnumerable<Column> columns)
        {
            panel.Children.Clear();
            // A right click on the titles opens the column chooser: a check for each column shown in it.
            ContextMenu chooser = new ContextMenu();
            foreach (Column column in columns)
            {
                if (column.ShowInColumnChooser)
                {
                    Column chosen = column;
                    MenuItem item = new MenuItem { Header = column.Title, HeaderTemplate = column.TitleTemplate, IsCheckable = true, IsChecked = column.Visible };
                    item.Click += delegate
                    {
                        // As the program's own ShowColumn does, sub-rows follow with the same column.
                        chosen.Visible = item.IsChecked;
                        if (grid.DetailConfigurations.Count == 0) return;
                        foreach (Column detail in grid.DetailConfigurations[0].Columns)
                            if (detail.FieldName == chosen.FieldName) detail.Visible = item.IsChecked;
                    };
                    chooser.Items.Add(item);
                }
                if (!column.Visible) continue;
                Column sortColumn = column;
                Border title = new Border
                {
                    Width = column.ActualWidth,
                    Background = Brushes.WhiteSmoke,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Child = new ContentPresenter { Content = column.Title, ContentTemplate = column.TitleTemplate }
                };
                title.MouseLeftButtonUp += delegate { grid.SortBy(sortColumn); };
                panel.Children.Add(title);
            }
            ContextMenu = chooser;
        }
    }

    /// <summary>
    /// One item of the grid: DataContext is the item, and it holds a DataCell per visible column
    /// over its Background. A click makes the item current in its context; the current row is
    /// outlined.
    /// </summary>
    public class DataRow : Control
    {
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly Border frame = new Border { BorderThickness = new Thickness(1), BorderBrush = Brushes.Transparent };
        private bool isCurrent;

        public DataRow()
        {
            frame.Child = panel;
            frame.SetBinding(Border.BackgroundProperty, new Binding("Background") { Source = this, TargetNullValue = Brushes.Transparent });
            AddLogicalChild(frame);
            AddVisualChild(frame);
        }

        public bool IsCurrent
        {
            get { return isCurrent; }
            internal set
            {
                isCurrent = value;
                frame.BorderBrush = value ? SystemColors.HighlightBrush : Brushes.Transparent;
            }
        }

        internal DataGridContext Context { get; private set; }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { frame }.GetEnumerator(); }
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index)
        {
            return frame;
        }

        internal void Fill(DataGridContext context, object item, IEnumerable<Column> columns)
        {
            Context = context;
            DataContext = item;
            foreach (Column column in columns)
            {
                if (column.Visible) panel.Children.Add(new DataCell(column));
            }
        }

        // Runs after the cell's own MouseDown handlers, so a row is not current yet when they see
        // its first click.
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Context.CurrentItem = DataContext;
        }
    }

    public class Cell : ContentControl
    {
        public static readonly RoutedEvent EditEndedEvent = EventManager.RegisterRoutedEvent(
            "EditEnded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Cell));

        public event RoutedEventHandler EditEnded
        {
            add { AddHandler(EditEndedEvent, value); }
            remove { RemoveHandler(EditEndedEvent, value); }
        }
    }

    /// <summary>
    /// Shows the column's display binding through its CellContentTemplate. While edited it shows
    /// a TextBox bound the same way; Enter or losing focus ends the edit.
    /// </summary>
    public class DataCell : Cell
    {
        private static readonly ControlTemplate CellTemplate = CreateTemplate();
        private TextBox editor;

        internal DataCell(Column column)
        {
            Template = CellTemplate;
            ParentColumn = column;
            Width = column.ActualWidth;
            ShowContent();
        }

        public Column ParentColumn { get; private set; }

        public bool IsBeingEdited
        {
            get { return editor != null; }
        }

        public void BeginEdit()
        {
            if (editor != null || ParentColumn == null || ParentColumn.ReadOnly) return;
            TextBox box = new TextBox();
            if (ParentColumn.DisplayMemberBinding != null) box.SetBinding(TextBox.TextProperty, ParentColumn.DisplayMemberBinding);
            box.Loaded += delegate { box.Focus(); };
            box.LostKeyboardFocus += delegate { EndEdit(); };
            box.KeyDown += (s, e) => { if (e.Key == Key.Enter) EndEdit(); };
            editor = box;
            BindingOperations.ClearBinding(this, ContentProperty);
            ContentTemplate = null;
            Content = box;
            // The editor takes focus before BeginEdit returns, so the focus it takes from the
            // grid's scroll viewer is lost before the caller records the edited cell.
            UpdateLayout();
            box.Focus();
        }

        public void EndEdit()
        {
            if (editor == null) return;
            BindingExpression binding = editor.GetBindingExpression(TextBox.TextProperty);
            editor = null;
            if (binding != null && binding.ParentBinding.Mode != BindingMode.OneWay && binding.ParentBinding.Mode != BindingMode.OneTime)
            {
                binding.UpdateSource();
            }
            Content = null;
            ShowContent();
            RaiseEvent(new RoutedEventArgs(EditEndedEvent, this));
        }

        private void ShowContent()
        {
            ContentTemplate = ParentColumn.CellContentTemplate;
            if (ParentColumn.DisplayMemberBinding != null) SetBinding(ContentProperty, ParentColumn.DisplayMemberBinding);
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            presenter.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.SetValue(Border.BorderBrushProperty, Brushes.LightGray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 1));
            border.SetValue(Border.PaddingProperty, new Thickness(2, 0, 2, 0));
            border.AppendChild(presenter);
            return new ControlTemplate(typeof(DataCell)) { VisualTree = border };
        }
    }
}
