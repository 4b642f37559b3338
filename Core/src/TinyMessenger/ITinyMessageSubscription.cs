namespace TinyMessenger
{
    /// <summary>
    /// Message subscription interface
    /// </summary>
    public interface ITinyMessageSubscription
    {
        /// <summary>
        /// Subscription token (returned to caller when message subscribed to)
        /// </summary>
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        /// <summary>
        /// Determines if the subscription is still alive (has not been garbage collected) (subscriptions can be marked for weak references)
        /// </summary>
        /// <returns>True if it's alive, false if it's not</returns>
        bool ShouldAttemptDelivery(ITinyMessage message);

        /// <summary>
        /// Deliver the message to subscription recipient
        /// </summary>
        void Deliver(ITinyMessage message);
    }
}
