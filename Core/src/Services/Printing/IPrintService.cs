/*
 * Triggers a print, with no arguments and no result.
 */
namespace Core.Services.Printing {

    public interface IPrintService {

        void Print();
    }
}
