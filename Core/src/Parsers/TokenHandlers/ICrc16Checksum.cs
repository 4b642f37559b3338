/*
 * Write-only: a handler can set the checksum text but cannot read it back through this interface.
 */
namespace Core.Parsers.TokenHandlers {

    public interface ICrc16Checksum {

        string Crc16Checksum { set; }
    }
}
