/*
 * Registers an open-state setter for each flyout type, then opens or closes flyouts by type.
 */
using System;

namespace Client.Services.Application
{
  public interface IFlyoutService
  {
    void Add(FlyoutType flyoutType, Action<bool> isOpenSetterAction);
    void Close(FlyoutType flyoutType);
    void Open(FlyoutType flyoutType);
  }
}
