/*
 * Creates a printer through the injected factory on each Print call and hands it to the printer
 * queue. If TryEnqueue refuses it, this method still holds the printer, so it disposes it and logs
 * a warning. A queued printer is disposed later by the queue once it completes.
 */
using log4net;

namespace Core.Services.Printing
{
    public class PrintService : IPrintService
    {
        private readonly ILog m_logger;
        private readonly IPrinterQueue m_printerQueue;
        private readonly Printer.Factory m_printerFactory;

        public PrintService(
            ILog logger,
            IPrinterQueue printerQueue,
            Printer.Factory printerFactory)
        {
            m_logger = logger;
            m_printerQueue = printerQueue;
            m_printerFactory = printerFactory;
        }

        public void Print()
        {
            var printer = m_printerFactory();

            if (!m_printerQueue.TryEnqueue(printer))
            {
                printer.Dispose();
                m_logger.Warn("Failed to enqueue print ticket request.");
            }
        }
    }
}
