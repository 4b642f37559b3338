/*
 * A builder policy that exposes a stack of build keys.
 */
namespace Core.UnityContrib {

    using System.Collections.Generic;

    using Microsoft.Practices.ObjectBuilder2;

    public interface IBuildTrackingPolicy : IBuilderPolicy {

        Stack<object> BuildKeys { get; }
    }

}
