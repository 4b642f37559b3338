using System.Windows.Controls;

namespace Client.View.Options
{
    /// <summary>
    /// Interaction logic for PrinterCommunicationsControl.xaml
    /// </summary>
    public partial class PrinterCommunicationsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterCommunicationsControl"/> class.
        /// </summary>
        public PrinterCommunicationsControl()
        {
            // Loads the XAML that creates the method, serial and TCP fields, all unset before this
            // call.
            InitializeComponent();
        }
    }
}
