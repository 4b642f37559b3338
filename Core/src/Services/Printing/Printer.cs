using System.Threading.Tasks;
using Core.IO;
using Core.Model;

namespace Core.Services.Printing
{
    /// <summary>
    /// One print job: presses the indicator's print key, which prints the ticket. The key is pressed
    /// when the queue first asks about the job at its head, so a job the queue refused never prints;
    /// complete once the indicator has answered.
    /// </summary>
    public class Printer : IPrinter
    {
        public delegate IPrinter Factory();

        private readonly ICommandDispatcher m_commandDispatcher;
        private Task<CommandResponse> m_printRequest;

        public Printer(ICommandDispatcher commandDispatcher)
        {
            m_commandDispatcher = commandDispatcher;
        }

        public bool IsComplete()
        {
            m_printRequest = m_printRequest ?? m_commandDispatcher.RequestValueAsync(CommandType.KPrint);
            return m_printRequest.IsCompleted;
        }

        public void Dispose()
        {
        }
    }
}
