/*
 * Runs one firmware update of a device over a serial port.
 */
namespace iQube2FirmwareUpdate.Services
{
    public interface IFirmwareUpdateService
    {
        void ProgramDevice(string portName, int baudRate, string filename);
    }
}
