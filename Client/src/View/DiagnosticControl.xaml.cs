using System.Windows.Controls;

namespace Client.View
{
    /// <summary>
    /// Interaction logic for DiagnosticControl.xaml
    /// </summary>
    public partial class DiagnosticControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticControl"/> class.
        /// </summary>
        public DiagnosticControl()
        {
            // Loads DiagnosticControl.xaml; fields for voltages, trims and fault status are
            // created here and stay unset before this call.
            InitializeComponent();
        }
        #endregion
    }
}
