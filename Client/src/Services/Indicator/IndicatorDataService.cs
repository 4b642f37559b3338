/*
 * Polls indicator data on a repeating schedule and pushes each result to an observable. The
 * constructor sets up the injected repeater to call GetIndicatorData. Start and Stop only switch
 * that repeater on and off, so polling begins only after Start. Each tick blocks on the API client
 * and then notifies observers; any exception in a tick is logged and swallowed.
 */
namespace Client.Services.Indicator
{
    using System;
    using Api;
    using Core.Common;
    using Core.Model;

    /// <summary>
    /// IndicatorDataService Class
    /// </summary>
    public class IndicatorDataService : IIndicatorDataService, IDisposable
    {
        /// <summary>
        /// The m_logger
        /// </summary>
        private readonly log4net.ILog m_logger;

        private readonly IActionRepeater m_getIndicatorDataAction;
        private readonly Core.Common.IObservable<IIndicatorViewModelData> m_indicatorObservable;
        private readonly IIndicatorDataApiClient m_indicatorDataApiClient;

        public IndicatorDataService(log4net.ILog logger,
                                    IActionRepeater actionRepeater,
                                    Core.Common.IObservable<IIndicatorViewModelData> observable,
                                    IIndicatorDataApiClient indicatorDataApiClient)
        {
            m_logger = logger;
            // GetIndicatorData is registered with the repeater before the observable and client
            // fields are assigned, so polling should begin only through Start, after construction.
            m_getIndicatorDataAction = InitializeActionRepeater(actionRepeater);

            m_indicatorObservable = observable;
            m_indicatorDataApiClient = indicatorDataApiClient;
        }

        /// <summary>
        /// Disposes the injected repeater and observable, so this service owns them; the API client
        /// and the logger are not disposed.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)m_getIndicatorDataAction)?.Dispose();
            ((IDisposable)m_indicatorObservable)?.Dispose();
        }

        public void Start()
        {
            m_getIndicatorDataAction.Start();
        }

        public void Stop()
        {
            m_getIndicatorDataAction.Stop();
        }

        public void GetIndicatorData()
        {
            // Catches every exception, so a failed request or an observer error is logged instead
            // of escaping into the repeater's call.
            try
            {
                TryGetIndicatorData();
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
            }
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // Passes 1000/60, about 16.67, as the repeat rate.
            actionRepeater.Initialize(action: GetIndicatorData, repeatRateHz: 1000d / 60d);
            return actionRepeater;
        }

        private void TryGetIndicatorData()
        {
            var indicatorViewModelData = m_indicatorDataApiClient.GetAsync().GetAwaiter().GetResult();

            // Observers are notified only after the request completes; if the request throws,
            // Notify is skipped for that tick.
            m_indicatorObservable.Notify(indicatorViewModelData);
        }
    }
}
