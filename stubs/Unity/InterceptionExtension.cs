// Stand-in for the members of Unity's interception extension (Unity.Interception, not served) that the
// bootstrappers and Log4NetInfoLoggingInterceptionBehavior use: the Interception container extension,
// Interceptor<InterfaceInterceptor> and InterceptionBehavior<T> registration members, and the behaviour
// and invocation types. Interface interception is real: a System.Reflection.DispatchProxy runs the
// behaviours around each call made through the registered interface.
namespace Microsoft.Practices.Unity.InterceptionExtension
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Linq;
   using System.Reflection;
   using System.Runtime.CompilerServices;
   using global::Unity;
   using global::Unity.Builder;
   using global::Unity.Extension;
   using global::Unity.Injection;
   using global::Unity.Policy;
   using global::Unity.Strategies;

   public delegate IMethodReturn InvokeInterceptionBehaviorDelegate(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);

   public delegate InvokeInterceptionBehaviorDelegate GetNextInterceptionBehaviorDelegate();

   /// <summary>A behaviour run around each intercepted call.</summary>
   public interface IInterceptionBehavior
   {
      bool WillExecute { get; }

      IEnumerable<Type> GetRequiredInterfaces();

      IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext);
   }

   /// <summary>One call being intercepted.</summary>
   public interface IMethodInvocation
   {
      object[] Arguments { get; }

      MethodBase MethodBase { get; }

      object Target { get; }

      IMethodReturn CreateExceptionMethodReturn(Exception ex);

      IMethodReturn CreateMethodReturn(object returnValue);
   }

   /// <summary>The outcome of an intercepted call.</summary>
   public interface IMethodReturn
   {
      Exception Exception { get; }

      object ReturnValue { get; }
   }

   /// <summary>Marks a registration for interception through its interface.</summary>
   public class InterfaceInterceptor
   {
   }

   /// <summary>Registration member choosing the interceptor.</summary>
   public class Interceptor<TInterceptor> : InjectionMember where TInterceptor : InterfaceInterceptor, new()
   {
      public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies)
      {
         policies.Set(typeof(InterfaceInterceptor), new TInterceptor());
      }
   }

   /// <summary>Registration member adding a behaviour, resolved from the container.</summary>
   public class InterceptionBehavior<TBehavior> : InjectionMember where TBehavior : IInterceptionBehavior
   {
      public override void AddPolicies<TContext, TPolicySet>(Type registeredType, Type mappedToType, string name, ref TPolicySet policies)
      {
         var behaviors = policies.Get(typeof(IInterceptionBehavior)) as List<Type>;
         if (behaviors == null)
         {
            behaviors = new List<Type>();
            policies.Set(typeof(IInterceptionBehavior), behaviors);
         }

         behaviors.Add(typeof(TBehavior));
      }
   }

   /// <summary>Container extension that wraps intercepted registrations in their proxy.</summary>
   public class Interception : UnityContainerExtension
   {
      protected override void Initialize()
      {
         Context.Strategies.Add(new InterceptionStrategy(), UnityBuildStage.PostInitialization);
      }

      private class InterceptionStrategy : BuilderStrategy
      {
         public override void PostBuildUp(ref BuilderContext context)
         {
            var registration = context.Registration;
            var interfaceType = context.RegistrationType;
            if (registration?.Get(typeof(InterfaceInterceptor)) == null || context.Existing == null ||
                interfaceType == null || !interfaceType.IsInterface || context.Existing is InterceptingProxy)
            {
               return;
            }

            var container = context.Container;
            var behaviors = ((registration.Get(typeof(IInterceptionBehavior)) as List<Type>) ?? new List<Type>())
               .Select(x => (IInterceptionBehavior)container.Resolve(x, null))
               .Where(x => x.WillExecute)
               .ToList();
            var proxy = (InterceptingProxy)DispatchProxy.Create(interfaceType, typeof(InterceptingProxy));
            proxy.Target = context.Existing;
            proxy.Behaviors = behaviors;
            context.Existing = proxy;
         }
      }
   }

   /// <summary>The proxy that runs the behaviours, then the target.</summary>
   public class InterceptingProxy : DispatchProxy
   {
      internal object Target { get; set; }

      internal IList<IInterceptionBehavior> Behaviors { get; set; }

      private readonly ConditionalWeakTable<PropertyChangedEventHandler, PropertyChangedEventHandler> m_senderHandlers =
         new ConditionalWeakTable<PropertyChangedEventHandler, PropertyChangedEventHandler>();

      protected override object Invoke(MethodInfo targetMethod, object[] args)
      {
         // Change notifications reach the subscriber from the proxy it subscribed to, not from the
         // target behind it, as data binding looks its listeners up by sender.
         if (args?.Length == 1 && args[0] is PropertyChangedEventHandler handler)
         {
            args = new object[] { m_senderHandlers.GetValue(handler, h => (sender, e) => h(this, e)) };
         }

         var input = new MethodInvocation(targetMethod, Target, args);
         var index = 0;
         GetNextInterceptionBehaviorDelegate getNext = null;
         getNext = () => index < Behaviors.Count
            ? Behaviors[index++].Invoke
            : (invocation, next) =>
            {
               try
               {
                  return invocation.CreateMethodReturn(targetMethod.Invoke(Target, invocation.Arguments));
               }
               catch (TargetInvocationException e)
               {
                  return invocation.CreateExceptionMethodReturn(e.InnerException);
               }
            };

         var result = getNext()(input, getNext);
         if (result.Exception != null)
         {
            throw result.Exception;
         }

         return result.ReturnValue;
      }

      private class MethodInvocation : IMethodInvocation, IMethodReturn
      {
         public MethodInvocation(MethodBase methodBase, object target, object[] arguments)
         {
            MethodBase = methodBase;
            Target = target;
            Arguments = arguments;
         }

         public object[] Arguments { get; }

         public MethodBase MethodBase { get; }

         public object Target { get; }

         public Exception Exception { get; private set; }

         public object ReturnValue { get; private set; }

         public IMethodReturn CreateExceptionMethodReturn(Exception ex) => new MethodInvocation(MethodBase, Target, Arguments) { Exception = ex };

         public IMethodReturn CreateMethodReturn(object returnValue) => new MethodInvocation(MethodBase, Target, Arguments) { ReturnValue = returnValue };
      }
   }
}
