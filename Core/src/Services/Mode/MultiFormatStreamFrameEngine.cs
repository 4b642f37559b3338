/*
 * Converts each incoming stream frame into a command message of type T and publishes it. An action
 * repeater, started and stopped through Start and Stop, runs ProcessStreamFrameData. That method
 * takes the next frame, lets IMultiCommandProcessor parse its processed text, stamps the raw text
 * and current time on the result, and notifies the observable. Any exception is logged and a new T
 * is published instead, which is why T needs a parameterless constructor.
 */
using Common;
using Core.Common;
using Core.Model;
using Core.Parsers;
using Core.Services.Indicator;
using EVTADOR.Logging;
using System;

namespace Core.Services.Mode
{
    public class MultiFormatStreamFrameEngine<T> : IMultiFormatStreamFrameEngine, IDisposable where T : ICommandBase, new()
    {
        /// <summary>
        /// Passed to the frame observer's Initialize as its capacity.
        /// </summary>
        private const int SNAPSHOT_OBSERVER_CAPACITY = 1;
        private const double TIMEOUT_MILLISECONDS = 60;

        private readonly ILog m_logger;
        private readonly IDateTime m_dateTime;
        private readonly IActionRepeater m_processStreamFrameDataAction;
        private readonly Core.Common.IObserver<StreamFrameData> m_streamFrameDataObserver;
        private readonly IMultiCommandProcessor<T> m_multiCommandProcessor;
        private readonly Core.Common.IObservable<T> m_observable;

        public MultiFormatStreamFrameEngine(
            ILog logger,
            IDateTime dateTime,
            IActionRepeater actionRepeater,
            Core.Common.IObserver<StreamFrameData> streamFrameDataObserver,
            IMultiCommandProcessor<T> multiCommandProcessor,
            Core.Common.IObservable<T> observable)
        {
            m_logger = logger;
            m_dateTime = dateTime;
            // The repeater is only initialized here, not started, so assigning the observer after
            // it has no effect until Start runs.
            m_processStreamFrameDataAction = InitializeActionRepeater(actionRepeater);
            m_streamFrameDataObserver = InitializeSnapshotObserver(streamFrameDataObserver);
            m_multiCommandProcessor = multiCommandProcessor;
            m_observable = observable;
        }

        /// <summary>
        /// The processor and observable are not disposed here.
        /// </summary>
        public void Dispose()
        {
            m_streamFrameDataObserver?.Dispose();
            m_processStreamFrameDataAction?.Dispose();
        }

        public void ProcessStreamFrameData()
        {
            try
            {
                TryProcessStreamFrameData();
            }
            catch (Exception e)
            {
                m_logger.Error(e);
                m_observable.Notify(new T());
            }
        }

        public void Start()
        {
            m_processStreamFrameDataAction.Start();
        }

        public void Stop()
        {
            m_processStreamFrameDataAction.Stop();
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            actionRepeater.Initialize(ProcessStreamFrameData, TIMEOUT_MILLISECONDS);
            return actionRepeater;
        }

        private static Core.Common.IObserver<StreamFrameData> InitializeSnapshotObserver(Core.Common.IObserver<StreamFrameData> observer)
        {
            observer.Initialize(SNAPSHOT_OBSERVER_CAPACITY);
            return observer;
        }

        private void TryProcessStreamFrameData()
        {
            // The frame's ProcessedResponse is both the parser's input and, once the processor
            // returns, the stored CommandResponse text.
            var commandResponse = m_streamFrameDataObserver.TakeNext().CommandResponse;
            var commandMessageBase = m_multiCommandProcessor.ProcessMessage(commandResponse.ProcessedResponse);
            commandMessageBase.CommandResponse = commandResponse.ProcessedResponse;
            // The timestamp comes from IDateTime at processing time.
            commandMessageBase.DateTime = m_dateTime.Now;
            m_observable.Notify(commandMessageBase);
        }
    }
}
