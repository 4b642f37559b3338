using System.Windows.Controls;

namespace Client.View.Options
{
    /// <summary>
    /// Interaction logic for MiniIndicatorSettingsControl.xaml
    /// </summary>
    public partial class MiniIndicatorSettingsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MiniIndicatorSettingsControl"/> class.
        /// </summary>
        public MiniIndicatorSettingsControl()
        {
            // Loads the XAML that creates the position, size and ForcePositionCheckbox fields;
            // none of them exist before this call.
            InitializeComponent();
        }
    }
}
