/*
 * Command parser contract: a Pattern to match, a Handle method that produces a reply, and help
 * text.
 */
namespace Common.IO.Parsers
{
   public interface ICommandParser
   {
      string Handle(string request);

      string Pattern { get; }

      string HelpContent { get; }
   }
}
