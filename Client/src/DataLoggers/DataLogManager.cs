using System;
using System.Collections.Concurrent;
using Client.Model.Messages;
using Client.Services.Indicator;
using Common;
using log4net;
using Core.Common;
using Core.Model;
using Core.Model.Messages;
using TinyMessenger;

namespace Client.DataLoggers
{
  /// <summary>
  /// This class is used to start and stop data logging.
  /// The setter property comes through the constructor.
  /// When data logging is initially started, it can be configured
  /// to include a request to start a new data log file.
  /// 
  /// While data logging has started, snapshot values are sent
  /// to the logger on a regular frequency.
  /// </summary>
  public class DataLogManager : IDataLogManager
  {
    /// <summary>
    /// With a queue length of one, only the newest snapshot is kept. Snapshots that arrive between
    /// repeater ticks replace each other rather than pile up.
    /// </summary>
    private const int MAX_QUEUE_LENGTH = 1;
    private readonly ILog m_logger;
    private readonly ITinyMessengerHub m_tinyMessengerHub;
    private readonly IActionRepeater m_actionRepeater;
    private readonly IProducerConsumerCollection<RequestWeighmentLoggerMessage> m_requestWeighmentLoggerMessageQueue;
    private readonly IDateTime m_dateTime; 
    private TinyMessageSubscriptionToken m_commandSnapshotMessageSubscriptionToken;
    private TinyMessageSubscriptionToken m_requestDataLoggingMessageSubscriptionToken;

    /// <summary>
    /// The constructor which will set up the tiny message bus.
    /// </summary>
    /// <param name="logger">The logger to use.</param>
    /// <param name="tinyMessengerHub">Used to send and receive messages.</param>
    /// <param name="actionRepeater">Used to repeat an action at a regular frequency.</param>
    /// <param name="collectionFactory">Used to create collection objects.</param>
    /// <param name="dateTime">Used to get the timestamp for commands.</param>
    /// <param name="loggingRate">The rate in Hz at which to start the logging.</param>
    /// <param name="requestStart">If true, start the logging, otherwise stop.</param>
    public DataLogManager(ILog logger, 
                          ITinyMessengerHub tinyMessengerHub, 
                          IActionRepeater actionRepeater, 
                          ICollectionFactory collectionFactory,
                          IDateTime dateTime,
                          double loggingRate,
                          bool requestStart)
    {
      m_logger = logger;
      m_tinyMessengerHub = tinyMessengerHub;
      // A concurrent queue is used because snapshots are added from the hub's publishing thread
      // while the repeater removes them on its own schedule.
      m_requestWeighmentLoggerMessageQueue = collectionFactory.CreateConcurrentQueue<RequestWeighmentLoggerMessage>();
      m_dateTime = dateTime;
      // The repeater is initialized before the subscriptions and before SetLoggingState, so Start
      // or Stop always acts on a repeater that is already configured.
      m_actionRepeater = InitializeActionRepeater(actionRepeater, loggingRate);
      SubscribeToMessenger(tinyMessengerHub);
      // The initial state comes from the constructor argument. A later RequestDataLoggingMessage
      // can start or stop logging again at any time.
      SetLoggingState(requestStart);
    }

    /// <summary>
    /// IDispose method.
    /// Release unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      m_commandSnapshotMessageSubscriptionToken?.Dispose();
      m_requestDataLoggingMessageSubscriptionToken?.Dispose();
      m_actionRepeater?.Dispose();
    }
    
    /// <summary>
    /// Handle snapshot messages while catching any exceptions.
    /// Once the message is received it is stored to be sent 
    /// out through the request to write data log action in a regular interval.
    /// </summary>
    /// <param name="message">The message to handle.</param>
    private void HandleCommandSnapshotMessage(CommandSnapshotMessage<ClsmSnapshot> message)
    {
      try
      {
        // The timestamp is the time the snapshot was received, not the time it is later written,
        // so logged times can lag the file write by up to one repeater interval.
        var timeStamp = m_dateTime.Now;
        var clsmSnapshot = message.CommandSnapshot;
        TryAddDataLogRequest(new RequestWeighmentLoggerMessage(timeStamp, clsmSnapshot));
      }
      catch (Exception e)
      {
        m_logger.Error(e);
      }
    }

    /// <summary>
    /// Handle request data log messages.
    /// When this message comes in, it is setting the logging state.
    /// </summary>
    /// <param name="message">The message to handle.</param>
    private void HandleRequestDataLoggingMessage(RequestDataLoggingMessage message)
    {
      SetLoggingState(message.RequestStart);
    }

    /// <summary>
    /// Initialize the action repeater to process the data log.
    /// </summary>
    /// <param name="actionRepeater">The action repeater to initialize.</param>
    /// <param name="loggingRate">The rate in Hz at which to start the logging.</param>
    private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater, double loggingRate)
    {
      actionRepeater.Initialize(SendRequestToWeighmentLoggerAction, loggingRate);
      return actionRepeater;
    }

    /// <summary>
    /// Wraps SendRequestToWeighmentLogger while catching any exceptions.
    /// </summary>
    private void SendRequestToWeighmentLoggerAction()
    {
      try
      {
        TrySendRequestToWeighmentLogger();
      }
      catch (Exception e) 
      {
        m_logger.Error(e);
      }
    }

    /// <summary>
    /// Set the data log state to start logging or stop logging.
    /// </summary>
    /// <param name="requestStart">The state to set.</param>
    private void SetLoggingState(bool requestStart)
    {
      if (requestStart)
      {
        m_actionRepeater?.Start();
      }
      else
      {
        m_actionRepeater?.Stop();
      }
    }

    /// <summary>
    /// Subscribe to messages such as snapshot messages and the request for data logs.
    /// </summary>
    /// <param name="messengerHub">The message hub that manages subscriptions.</param>
    private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
    {
      m_commandSnapshotMessageSubscriptionToken = messengerHub.Subscribe<CommandSnapshotMessage<ClsmSnapshot>>(HandleCommandSnapshotMessage);
      m_requestDataLoggingMessageSubscriptionToken = messengerHub.Subscribe<RequestDataLoggingMessage>(HandleRequestDataLoggingMessage);
    }

    /// <summary>
    /// Request a weighment logger message to be set with the snapshot.
    /// </summary>
    /// <param name="request">The message that includes the timestamp and snapshot.</param>
    private void TryAddDataLogRequest(RequestWeighmentLoggerMessage request)
    {
      // The count check and the take are separate steps, so with concurrent producers the queue
      // can briefly hold more than one item. The discarded snapshot is deliberately ignored.
      if (m_requestWeighmentLoggerMessageQueue.Count >= MAX_QUEUE_LENGTH)
      {
        m_requestWeighmentLoggerMessageQueue.TryTake(out var oldMessage);
      }

      m_requestWeighmentLoggerMessageQueue.TryAdd(request);
    }

    /// <summary>
    /// Send a request to the data log worker to process the data in the messages.
    /// </summary>
    private void TrySendRequestToWeighmentLogger()
    {
      // An empty queue means no new snapshot arrived since the last tick, so nothing is published
      // and no duplicate line is logged.
      if (!m_requestWeighmentLoggerMessageQueue.TryTake(out var requestWeighmentLoggerMessage))
        return;
      
      m_tinyMessengerHub.Publish(requestWeighmentLoggerMessage);
    }
  }
}
