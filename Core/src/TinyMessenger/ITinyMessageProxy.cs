namespace TinyMessenger
{
    /// <summary>
    /// Proxy interface for delivering a message
    /// </summary>
    public interface ITinyMessageProxy
    {
        /// <summary>
        /// Deliver the message to the subscriber
        /// </summary>
        /// <param name="message">Message instance</param>
        /// <param name="subscription">Subscription to deliver to</param>
        void Deliver(ITinyMessage message, ITinyMessageSubscription subscription);
    }
}
