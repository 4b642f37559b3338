/*
 * Accepts printers through TryEnqueue, which returns a bool.
 */
namespace Core.Services.Printing {

    public interface IPrinterQueue {

        /// <summary>
        /// Dispose is declared here directly rather than through IDisposable, so a using statement
        /// cannot take this interface.
        /// </summary>
        void Dispose();

        bool TryEnqueue(IPrinter  printer);
    }
}
