/*
 * Decides whether a concrete ClsmSnapshot can be printed and outputs its formatted message text.
 */
namespace Core.Services.Printing {

    using System.Diagnostics.CodeAnalysis;

    using Core.Model;

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IPrintable {

        bool IsPrintable(ClsmSnapshot  clsmSnapshot, out string formattedMessage);
    }
}
