// Stand-in for the outside UI library's StyleWindow (assembly hpUIFramework): the styled window
// base class that FDSetup's MainWindow derives from. Here it is a plain WPF Window.
using System.Windows;

namespace hpUIFramework
{
    public class StyleWindow : Window
    {
    }
}
