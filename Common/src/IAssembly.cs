/*
 * Contract that exposes a product name string for an assembly.
 */
namespace Common
{
   public interface IAssembly
   {
      string ProductName { get; }
   }
}
