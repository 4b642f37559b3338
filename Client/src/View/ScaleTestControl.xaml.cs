using System.Windows.Controls;

namespace Client.View
{
    /// <summary>
    /// Interaction logic for ScaleTestControl.xaml
    /// </summary>
    public partial class ScaleTestControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleTestControl"/> class.
        /// </summary>
        public ScaleTestControl()
        {
            InitializeComponent();
        }
    }
}
