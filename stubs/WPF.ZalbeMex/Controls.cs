// Stand-in for the outside WPF.ZalbeMex control library (no package is served): the three
// controls the XAML names, as plain subclasses of the WPF controls they dress up.
using System.Windows.Controls;

namespace WPF.ZalbeMex.Controls
{
    public class DazzleTabControl : TabControl { }

    public class DazzleTabItem : TabItem { }

    public class DazzleButton : Button { }
}
