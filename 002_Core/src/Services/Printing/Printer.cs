using System.Threading.Tasks;
using Core.IO;
using Core.Model;

namespace Core.Services.Printing
{
    /// <summary>
    /// One print job: presses the indicator's print key, which prints the ticket; complete once
    /// the indicator has answered.
    /// </summary>
    public class Printer : IPrinter
    {
        public delegate IPrinter Factory();

        private readonly Task<CommandResponse> m_printRequest;

        public Printer(ICommandDispatcher commandDispatcher)
        {
            m_printRequest = commandDispatcher.RequestValueAsync(CommandType.KPrint);
        }

        public bool IsComplete()
        {
            return m_printRequest.IsCompleted;
        }

        public void Dispose()
        {
        }
    }
}
