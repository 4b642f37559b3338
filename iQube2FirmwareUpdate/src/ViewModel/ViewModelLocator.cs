namespace iQube2FirmwareUpdate.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view model in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        #region ViewModels

        #region Properties

        /// <summary>
        /// Gets the Main service instance.
        /// </summary>
        public IMainWindowViewModel Main => CommonServiceLocator.ServiceLocator.Current.GetInstance<IMainWindowViewModel>();

        #endregion Properties

        #endregion ViewModels

        /// <summary>
        /// Cleans up all the resources.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
