using Xceed.Wpf.DataGrid.Markup;
using Xceed.Wpf.DataGrid.Views;
using System.Windows.Media;
using Odyssey.Controls.Classes;
namespace PatternViewer.Model{public class PatternViewerSkin{Odyssey.Controls.Classes.SkinId id;string name;Theme dataGridTheme;Brush windowBackground;public Theme DataGridTheme{get{return dataGridTheme;}}public string Name{get{return name;}set{name=value;}}public Odyssey.Controls.Classes.SkinId Id{get{return id;}}public Brush WindowBackground{get{return windowBackground;}}public PatternViewerSkin(string name,Odyssey.Controls.Classes.SkinId id,Brush color,Theme theme){this.name=name;dataGridTheme=theme;this.id=id;windowBackground=color;}public override string ToString(){return name;}}}
