using System.Windows.Controls;

namespace Client.View.Configuration
{
    /// <summary>
    /// Interaction logic for ScaleSettingsControl.xaml
    /// </summary>
    public partial class ScaleSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleSettingsControl"/> class.
        /// </summary>
        public ScaleSettingsControl()
        {
            InitializeComponent();
        }
    }
}
