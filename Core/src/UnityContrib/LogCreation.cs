namespace Core.UnityContrib {

    using System;
    using System.Linq;

    using log4net;

    using Unity.Builder;
    using Unity.Extension;
    using Unity.Strategies;

    /// <summary>
    /// Container extension that gives each class asking for a log4net ILog the logger named for
    /// that class. Add it after BuildTracking, which tells it the class being built.
    /// </summary>
    public class LogCreation : UnityContainerExtension {

        protected override void Initialize() {
            Context.Strategies.Add(new LogCreationStrategy(), UnityBuildStage.PreCreation);
        }

        private class LogCreationStrategy : BuilderStrategy {

            public override void PreBuildUp(ref BuilderContext context) {
                if (context.Type != typeof(ILog)) {
                    return;
                }

                // The top of the stack is the ILog itself; below it is the class that needs it.
                var buildKeys = BuildTracking.GetPolicy().BuildKeys;
                var ownerType = buildKeys.Skip(1).FirstOrDefault() as Type ?? typeof(ILog);
                context.Existing = LogManager.GetLogger(ownerType);
                context.BuildComplete = true;
            }
        }
    }
}
