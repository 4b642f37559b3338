/*
 * Version contract that exposes major, minor, build and revision numbers and a string form.
 */
namespace Common
{
   public interface IVersion
   {
      int Major { get; }

      int Minor { get; }

      int Build { get; }

      int Revision { get; }

      string ToString();
   }
}
