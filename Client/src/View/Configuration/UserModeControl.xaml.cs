using System.Windows.Controls;

namespace Client.View.Configuration
{
    /// <summary>
    /// Interaction logic for UserModeControl.xaml
    /// </summary>
    public partial class UserModeControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserModeControl"/> class.
        /// </summary>
        public UserModeControl()
        {
            InitializeComponent();
        }
    }
}
