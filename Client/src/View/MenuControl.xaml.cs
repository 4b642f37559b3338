using System.Windows.Controls;

namespace Client.View
{
    /// <summary>
    /// Interaction logic for MenuControl.xaml
    /// </summary>
    public partial class MenuControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MenuControl"/> class.
        /// </summary>
        public MenuControl()
        {
            // Loads MenuControl.xaml, creating the title grid and the empty DataFields panel that
            // later content fills.
            InitializeComponent();
        }
        #endregion
    }
}
