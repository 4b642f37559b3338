/*
 * Exposes one command that passes its FlyoutType parameter to the injected flyout service's Open
 * method.
 */
using Client.Services.Application;
using GalaSoft.MvvmLight.CommandWpf;

namespace Client.ViewModel
{
    public class MenuViewModel
    {
        private readonly IFlyoutService m_flyoutService;
        private RelayCommand<FlyoutType> m_openFlyoutCommand;

        public MenuViewModel(IFlyoutService flyoutService)
        {
            m_flyoutService = flyoutService;
        }

        /// <summary>
        /// Created on first access and cached, so every binding shares one command instance.
        /// </summary>
        public RelayCommand<FlyoutType> OpenFlyoutCommand => m_openFlyoutCommand ??
                                                             (m_openFlyoutCommand = new RelayCommand<FlyoutType>(x => { m_flyoutService.Open(x); }));
    }
}
