namespace Core.UnityContrib {

    using System;
    using System.Collections.Generic;

    using Unity.Builder;
    using Unity.Extension;
    using Unity.Strategies;

    /// <summary>
    /// Container extension that records the types being built, so a dependency can see which
    /// class it is being built for.
    /// </summary>
    public class BuildTracking : UnityContainerExtension {

        /// <summary>
        /// One policy per thread: the container builds nested dependencies on the caller's thread.
        /// </summary>
        [ThreadStatic]
        private static BuildTrackingPolicy t_policy;

        public static IBuildTrackingPolicy GetPolicy() {
            return t_policy ?? (t_policy = new BuildTrackingPolicy());
        }

        protected override void Initialize() {
            Context.Strategies.Add(new BuildTrackingStrategy(), UnityBuildStage.PreCreation);
        }

        private class BuildTrackingPolicy : IBuildTrackingPolicy {

            public Stack<object> BuildKeys { get; } = new Stack<object>();
        }

        private class BuildTrackingStrategy : BuilderStrategy {

            public override void PreBuildUp(ref BuilderContext context) {
                var buildKeys = BuildTracking.GetPolicy().BuildKeys;
                // A top-level resolve starts afresh, so a build that threw leaves nothing behind.
                if (context.Parent == IntPtr.Zero) {
                    buildKeys.Clear();
                }

                buildKeys.Push(context.Type);
            }

            public override void PostBuildUp(ref BuilderContext context) {
                var buildKeys = BuildTracking.GetPolicy().BuildKeys;
                if (buildKeys.Count > 0) {
                    buildKeys.Pop();
                }
            }
        }
    }
}
