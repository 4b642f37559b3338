using System.Windows.Controls;

namespace Client.View.Configuration
{
    /// <summary>
    /// Interaction logic for JBoxTypeControl.xaml
    /// </summary>
    public partial class JBoxTypeControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JBoxTypeControl"/> class.
        /// </summary>
        public JBoxTypeControl()
        {
            InitializeComponent();
        }
    }
}
