/*
 * Kinds of serial device event: insertion or removal.
 */
namespace Common.IO.Serial
{
   public enum EventType
   {
      Insertion,
      Removal,
   }
}
