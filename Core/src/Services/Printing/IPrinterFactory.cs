/*
 * Creates printer instances on demand.
 */
namespace Core.Services.Printing {

    public interface IPrinterFactory {

        IPrinter Create();
    }
}
