// Stand-in for the members of Unity 2-4's Microsoft.Practices.ObjectBuilder2 that this code calls
// (not served: Unity 5 dropped the namespace): the ForEach and JoinStrings extensions and the
// IBuilderPolicy marker that Core's IBuildTrackingPolicy extends.
namespace Microsoft.Practices.ObjectBuilder2
{
   using System;
   using System.Collections.Generic;

   /// <summary>Marker for a policy kept by the container for a build key.</summary>
   public interface IBuilderPolicy
   {
   }

   public static class EnumerableExtensions
   {
      public static void ForEach<TItem>(this IEnumerable<TItem> sequence, Action<TItem> action)
      {
         foreach (var item in sequence)
         {
            action(item);
         }
      }

      public static string JoinStrings<TItem>(this IEnumerable<TItem> sequence, string separator) =>
         string.Join(separator, sequence);
   }
}
