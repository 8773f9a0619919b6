// Stand-in for the Odyssey WPF controls, written from PatternViewer's use of them: skins, the split
// button's interface and delegate, and the namespace the program imports.
using System.Windows.Media;

namespace Odyssey
{
    /// <summary>
    /// The program imports this namespace but uses nothing from it; a namespace needs a type to exist.
    /// </summary>
    public static class OdysseyStandIn
    {
    }
}

namespace Odyssey.Controls
{
    public delegate void OnDropdownClicked();

    /// <summary>
    /// Type token of the skin resources, e.g. ComponentResourceKey(typeof(Skins), "StatusBarBgBrush").
    /// </summary>
    public static class Skins
    {
    }
}

namespace Odyssey.Controls.Classes
{
    public enum SkinId
    {
        Office2007Blue,
        Office2007Silver,
        Windows7
    }

    /// <summary>
    /// Holds the chosen skin. The stand-in draws every skin the same.
    /// </summary>
    public static class SkinManager
    {
        public static SkinId SkinId { get; set; }
    }
}

namespace Odyssey.Controls.Ribbon.Interfaces
{
    public interface IRibbonButton
    {
        ImageSource SmallImage { get; set; }
        ImageSource LargeImage { get; set; }
    }
}
