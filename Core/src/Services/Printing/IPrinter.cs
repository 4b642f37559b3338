/*
 * A disposable printer that can be polled for completion.
 */
namespace Core.Services.Printing {

    using System;

    public interface IPrinter : IDisposable {

        bool IsComplete();
    }
}
