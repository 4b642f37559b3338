// Stand-in for MahApps.Metro (not served on NuGet): MetroWindow as a plain WPF Window, so that the
// XAML root <Controls:MetroWindow> and the dialog calls that take the window compile and run.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>The main window type of the views; a plain WPF window.</summary>
    public class MetroWindow : System.Windows.Window
    {
    }
}
