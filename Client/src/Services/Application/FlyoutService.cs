/*
 * Opens and closes flyouts by type through setter callbacks registered by whoever owns each
 * flyout's open state. Opening any flyout first closes the menu flyout, so the menu does not stay
 * open under another flyout. Types that were never registered are ignored by both Open and Close.
 */
using System;
using System.Collections.Concurrent;

namespace Client.Services.Application
{
    public class FlyoutService : IFlyoutService
    {
        private readonly ConcurrentDictionary<FlyoutType, Action<bool>> m_flyouts;

        public FlyoutService()
        {
            m_flyouts = new ConcurrentDictionary<FlyoutType, Action<bool>>();
        }

        public void Add(FlyoutType flyoutType, Action<bool> isOpenSetterAction)
        {
            // GetOrAdd keeps the first registration, so a later Add for the same type does not
            // replace the setter.
            m_flyouts.GetOrAdd(flyoutType, isOpenSetterAction);
        }

        public void Close(FlyoutType flyoutType)
        {
            if (m_flyouts.TryGetValue(flyoutType, out var isOpenSetter))
            {
                CloseFlyout(isOpenSetter);
            }
        }

        public void Open(FlyoutType flyoutType)
        {
            if (!m_flyouts.TryGetValue(flyoutType, out var isOpenSetter))
            {
                return;
            }

            // If the type being opened is Menu itself, it is closed and then reopened, so it ends
            // up open.
            CloseMenuFlyout();
            OpenFlyout(isOpenSetter);
        }

        private static void CloseFlyout(Action<bool> isOpenSetterAction)
        {
            isOpenSetterAction.Invoke(false);
        }

        private void CloseMenuFlyout()
        {
            if (m_flyouts.TryGetValue(FlyoutType.Menu, out var menuIsOpenSetter))
            {
                CloseFlyout(menuIsOpenSetter);
            }
        }

        private static void OpenFlyout(Action<bool> isOpenSetterAction)
        {
            isOpenSetterAction.Invoke(true);
        }
    }
}
