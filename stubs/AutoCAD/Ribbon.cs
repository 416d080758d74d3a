// Stand-in for the CAD host's ribbon (namespace Autodesk.Windows), not the real product: the
// ribbon control, its tabs, panels and buttons, kept in memory with the members the plug-ins
// use. Pressing a button is Execute on its CommandHandler with the button as parameter.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public class RibbonTab
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }

        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public class RibbonItem
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public bool ShowText { get; set; }

        public bool ShowImage { get; set; }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }

        public RibbonItemSize Size { get; set; }

        public bool IsEnabled { get; set; } = true;

        public object ToolTip { get; set; }
    }

    public class RibbonButton : RibbonItem
    {
        public object CommandParameter { get; set; }

        public ICommand CommandHandler { get; set; }
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public string Command { get; set; }

        public string ExpandedContent { get; set; }

        public ImageSource ExpandedImage { get; set; }
    }
}
