/*
 * Holds printers until each one finishes, then disposes it. The queue is created with capacity 1,
 * and a started action repeater calls ProcessPrinter. ProcessPrinter looks only at the head and
 * removes and disposes it once IsComplete returns true.
 */
namespace Core.Services.Printing
{
    public class PrinterQueue : IPrinterQueue
    {
        private const double m_repeatTimeout = 60;
        private const int m_queueCapacity = 1;

        private readonly Common.IActionRepeater m_processPrinters;
        private Common.IConcurrentQueueAdapter<IPrinter> m_printerQueue;

        public PrinterQueue(Common.IActionRepeater actionRepeater, Common.ICollectionFactory collectionFactory)
        {
            m_printerQueue = InitializePrinterQueue(collectionFactory);
            m_processPrinters = InitializeActionRepeater(actionRepeater);
        }

        public void Dispose()
        {
            m_processPrinters?.Dispose();
        }

        public bool TryEnqueue(IPrinter printer)
        {
            return m_printerQueue.TryEnqueue(printer);
        }

        public void ProcessPrinter()
        {
            // Peeks first so an unfinished printer stays at the head and is checked again on a
            // later call.
            if (m_printerQueue.TryPeek(out var printer))
            {
                if (printer != null && printer.IsComplete())
                {
                    m_printerQueue.TryDequeue(out printer);
                    printer.Dispose();
                }
            }
        }

        private Common.IActionRepeater InitializeActionRepeater(Common.IActionRepeater actionRepeater)
        {
            actionRepeater.Initialize(ProcessPrinter, m_repeatTimeout);
            actionRepeater.Start();
            return actionRepeater;
        }

        /// <summary>
        /// Assigns the field as well as returning it, so the constructor's assignment stores the
        /// same instance.
        /// </summary>
        private Common.IConcurrentQueueAdapter<IPrinter> InitializePrinterQueue(Common.ICollectionFactory collectionFactory)
        {
            m_printerQueue = collectionFactory.CreateConcurrentQueueAdapter<IPrinter>(m_queueCapacity);
            return m_printerQueue;
        }
    }
}
