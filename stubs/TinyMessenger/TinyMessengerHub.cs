// Stand-in for the TinyMessenger library (not served on NuGet): a small working publish/subscribe hub
// implementing Core's own ITinyMessengerHub, ITinyMessageSubscription and ITinyMessageProxy interfaces.
namespace TinyMessenger
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Threading.Tasks;

   /// <summary>Token returned by Subscribe; hand it to Unsubscribe to stop delivery.</summary>
   public sealed class TinyMessageSubscriptionToken : IDisposable
   {
      /// <summary>
      /// Unlike TinyMessenger, this stub does not check the hub or the message type. TinyMessenger
      /// throws on a null hub, or on a type that is not an ITinyMessage.
      /// </summary>
      private readonly WeakReference m_hub;
      private readonly Type m_messageType;

      public TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
      {
         m_hub = new WeakReference(hub);
         m_messageType = messageType;
      }

      public void Dispose()
      {
         if (m_hub.Target is TinyMessengerHub hub)
         {
            hub.Remove(m_messageType, this);
         }
      }
   }

   /// <summary>Delivers straight to the subscriber.</summary>
   public sealed class DefaultTinyMessageProxy : ITinyMessageProxy
   {
      public static DefaultTinyMessageProxy Instance { get; } = new DefaultTinyMessageProxy();

      public void Deliver(ITinyMessage message, ITinyMessageSubscription subscription) => subscription.Deliver(message);
   }

   /// <summary>Messenger hub: subscriptions by message type, delivered through their proxy.</summary>
   public sealed class TinyMessengerHub : ITinyMessengerHub
   {
      private readonly object m_lock = new object();
      private readonly List<(Type Type, ITinyMessageSubscription Subscription, ITinyMessageProxy Proxy)> m_subscriptions =
         new List<(Type, ITinyMessageSubscription, ITinyMessageProxy)>();

      private sealed class Subscription<TMessage> : ITinyMessageSubscription where TMessage : class, ITinyMessage
      {
         private readonly WeakReference m_weakAction;
         private readonly Action<TMessage> m_action;
         private readonly Func<TMessage, bool> m_filter;

         public Subscription(TinyMessageSubscriptionToken token, Action<TMessage> action, Func<TMessage, bool> filter, bool strong)
         {
            SubscriptionToken = token;
            m_action = strong ? action : null;
            m_weakAction = strong ? null : new WeakReference(action);
            m_filter = filter;
         }

         public TinyMessageSubscriptionToken SubscriptionToken { get; }

         private Action<TMessage> Action => m_action ?? (Action<TMessage>)m_weakAction.Target;

         public bool ShouldAttemptDelivery(ITinyMessage message) =>
            message is TMessage typed && Action != null && m_filter(typed);

         public void Deliver(ITinyMessage message) => Action?.Invoke((TMessage)message);
      }

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage =>
         Subscribe(deliveryAction, m => true, true, DefaultTinyMessageProxy.Instance);

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage =>
         Subscribe(deliveryAction, m => true, true, proxy);

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences) where TMessage : class, ITinyMessage =>
         Subscribe(deliveryAction, m => true, useStrongReferences, DefaultTinyMessageProxy.Instance);

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage =>
         Subscribe(deliveryAction, m => true, useStrongReferences, proxy);

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage =>
         Subscribe(deliveryAction, messageFilter, true, DefaultTinyMessageProxy.Instance);

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage =>
         Subscribe(deliveryAction, messageFilter, true, proxy);

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences) where TMessage : class, ITinyMessage =>
         Subscribe(deliveryAction, messageFilter, useStrongReferences, DefaultTinyMessageProxy.Instance);

      public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
      {
         if (deliveryAction == null) throw new ArgumentNullException(nameof(deliveryAction));
         if (messageFilter == null) throw new ArgumentNullException(nameof(messageFilter));
         if (proxy == null) throw new ArgumentNullException(nameof(proxy));

         var token = new TinyMessageSubscriptionToken(this, typeof(TMessage));
         lock (m_lock)
         {
            m_subscriptions.Add((typeof(TMessage), new Subscription<TMessage>(token, deliveryAction, messageFilter, useStrongReferences), proxy));
         }

         return token;
      }

      public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage =>
         Remove(typeof(TMessage), subscriptionToken);

      internal void Remove(Type messageType, TinyMessageSubscriptionToken subscriptionToken)
      {
         if (subscriptionToken == null) throw new ArgumentNullException(nameof(subscriptionToken));
         lock (m_lock)
         {
            m_subscriptions.RemoveAll(s => s.Type == messageType && s.Subscription.SubscriptionToken == subscriptionToken);
         }
      }

      public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
      {
         if (message == null) throw new ArgumentNullException(nameof(message));

         List<(Type Type, ITinyMessageSubscription Subscription, ITinyMessageProxy Proxy)> targets;
         lock (m_lock)
         {
            targets = m_subscriptions.Where(s => s.Type.IsAssignableFrom(typeof(TMessage)) && s.Subscription.ShouldAttemptDelivery(message)).ToList();
         }

         // Here a subscriber that throws ends the loop, and its exception reaches the publisher.
         // TinyMessenger instead catches and ignores each delivery's exception and goes on to the
         // remaining subscribers.
         foreach (var target in targets)
         {
            target.Proxy.Deliver(message, target.Subscription);
         }
      }

      public void PublishAsync<TMessage>(TMessage message) where TMessage : class, ITinyMessage => PublishAsync(message, null);

      public void PublishAsync<TMessage>(TMessage message, AsyncCallback callback) where TMessage : class, ITinyMessage
      {
         var task = Task.Run(() => Publish(message));
         if (callback != null)
         {
            task.ContinueWith(t => callback(t));
         }
      }
   }
}
