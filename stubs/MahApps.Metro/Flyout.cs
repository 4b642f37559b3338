// Stand-in for MahApps.Metro's Flyout (not served on NuGet): a plain headered panel that is shown
// while IsOpen is true and collapsed otherwise; its Close button sets IsOpen to false.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace MahApps.Metro.Controls
{
    /// <summary>A side panel of the window, shown while IsOpen is true.</summary>
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool),
            typeof(Flyout), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        private static readonly ControlTemplate FlyoutTemplate = (ControlTemplate)XamlReader.Parse(
            "<ControlTemplate TargetType='HeaderedContentControl' xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
            "<DockPanel><DockPanel DockPanel.Dock='Top'><Button DockPanel.Dock='Right' Content='Close' Command='Close' />" +
            "<ContentPresenter ContentSource='Header' /></DockPanel><ContentPresenter /></DockPanel></ControlTemplate>");

        public Flyout()
        {
            Template = FlyoutTemplate;
            Visibility = Visibility.Collapsed;
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (s, e) => IsOpen = false));
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }
    }
}
