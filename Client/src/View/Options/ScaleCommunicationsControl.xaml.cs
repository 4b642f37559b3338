using System.Windows.Controls;

namespace Client.View.Options
{
    /// <summary>
    /// Interaction logic for ScaleCommunicationsControl.xaml
    /// </summary>
    public partial class ScaleCommunicationsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleCommunicationsControl"/> class.
        /// </summary>
        public ScaleCommunicationsControl()
        {
            // Loads the XAML that creates the port, baud rate, data bits, stop bits and parity
            // fields, all unset before this call.
            InitializeComponent();
        }
    }
}
