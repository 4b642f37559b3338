using System.Windows.Controls;

namespace Client.View
{
    /// <summary>
    /// Interaction logic for CalibrationControl.xaml
    /// </summary>
    public partial class CalibrationControl : UserControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationControl"/> class.
        /// </summary>
        public CalibrationControl()
        {
            // Builds the element tree declared in CalibrationControl.xaml, so the named grids,
            // viewboxes and buttons exist only after this call returns.
            InitializeComponent();
        }
        #endregion
    }
}
