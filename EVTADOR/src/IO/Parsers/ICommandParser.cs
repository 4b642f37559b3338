/*
 * A command handler with a match pattern, help text and a Handle method that returns a reply.
 */
namespace EVTADOR.IO.Parsers
{
	public interface ICommandParser
	{
		#region Properties

		string Pattern { get; }
		string HelpContent { get; }

		#endregion

		string Handle(string request);
	}
}
