namespace Core.UnityContrib {

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using log4net;

    using Microsoft.Practices.Unity.InterceptionExtension;

    /// <summary>
    /// Interception behaviour that logs each intercepted call at Info, with its arguments and its
    /// result or exception, to the logger named for the target class.
    /// </summary>
    public class Log4NetInfoLoggingInterceptionBehavior : IInterceptionBehavior {

        public bool WillExecute => true;

        public IEnumerable<Type> GetRequiredInterfaces() {
            return Type.EmptyTypes;
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextInterceptionBehaviorDelegate getNext) {
            var logger = LogManager.GetLogger(input.Target.GetType());
            var call = $"{input.MethodBase.Name}({string.Join(", ", (input.Arguments ?? new object[0]).Select(x => x ?? "null"))})";
            logger.Info($"Invoking {call}");

            var result = getNext()(input, getNext);

            if (result.Exception != null) {
                logger.Info($"{call} threw {result.Exception.GetType().Name}: {result.Exception.Message}");
            }
            else {
                logger.Info($"{call} returned {result.ReturnValue ?? "null"}");
            }

            return result;
        }
    }
}
