/*
 * Flashes a firmware file onto an LPC2478 board over a serial port through the FlashMagic ARM
 * library, and reports progress through the messenger. ProgramDevice runs connect, erase, program
 * and verify in that order. Each step is a private method that turns any exception into a false
 * result, so the first failure skips every later step. Each step and each library progress
 * callback sends a ProgrammingStatusChangeMessage. Each run ends with one
 * ProgrammingCompleteMessage carrying the outcome and the error recorded in the shared exception
 * field.
 */
using System;
using System.Collections.Generic;

using log4net;

using ESA.FlashMagic.ARM;
using ESA.FlashMagic.Common;

using GalaSoft.MvvmLight.Messaging;

using iQube2FirmwareUpdate.Messages;

namespace iQube2FirmwareUpdate.Services
{
    public class FirmwareUpdateService : IFirmwareUpdateService
    {
        private readonly ILog m_logger;
        private readonly IMessenger m_messenger;
        /// <summary>
        /// One library device object per service; the container registers the service as transient,
        /// so each resolved service gets its own device object.
        /// </summary>
        private readonly FlashMagicARM m_device = new FlashMagicARM();

        /// <summary>
        /// The exception from the step that failed in the current run, or null; HandleException
        /// writes it and ProgramDevice passes it on in the completion message.
        /// </summary>
        private Exception m_programmingException = null;

        public FirmwareUpdateService(ILog logger, IMessenger messenger)
        {
            m_logger = logger;
            m_messenger = messenger;
        }

        /// <summary>
        /// Blocks until every step has run, which is why the view model starts it on a background
        /// task.
        /// </summary>
        public void ProgramDevice(string portName, int baudRate, string filename)
        {
            bool success = false;

            // Cleared first so that an error from an earlier run is not reported with this one.
            m_programmingException = null;

            // && short-circuits: if Erase returns false, Program and Verify are never called and
            // success stays false.
            if (Connect(portName, baudRate) &&
                Erase() &&
                Program(filename) &&
                Verify(filename))
            {
                success = true;
            }

            // Runs on success and on failure alike, including when Connect itself failed.
            Disconnect();

            m_messenger.Send(new ProgrammingCompleteMessage(success) {
                Exception = m_programmingException
            });
        }

        private bool Connect(string portName, int baudRate)
        {
            // Fixed connection settings for the target chip; only the port and the baud rate come
            // from the caller, and maxbaudrate equals the highest entry in the view model's baud
            // list.
            var setup = new COMOptions
            {
                osc = 12,
                port = portName,
                baudrate = baudRate,
                selecteddevice = Devices.LPC2478,
                highspeed = 0,
                clocks = 0,
                halfduplex = 0,
                hwconfig = HardwareConfigurations.NONE,
                hwt1 = 50,
                hwt2 = 100,
                maxbaudrate = 230400,
                usinginterface = 0,
                interfacetype = Interfaces.RS232,
                protocoloptions = ProtocolOptions.ChecksumNo
            };

            try
            {
                PostStatusMessage("Trying to connect to device...");
                m_device.SetDefaultTimeouts();
                // The library returns the baud rate it actually connected at, and the status line
                // reports that value rather than the requested one.
                var actualBaudRate = m_device.Connect(setup);
                var msg = $"Connected at {actualBaudRate} baud";
                PostStatusMessage(msg);

                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        private void Disconnect()
        {
            m_device.Disconnect();
        }

        private bool Erase()
        {
            try
            {
                var startSectors = new int[256];

                // Erase whole chip
                m_device.Erase(
                    EraseTypes.EraseAllFlashAndUserSectors,
                    startSectors,
                    1,
                    new PROGRESSFUNC(EraseHandler),
                    null,
                    "");

                PostStatusMessage("Device Erased...");

                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Erase progress callback: it reports value as the block number and returns 1 on every
        /// call.
        /// </summary>
        private int EraseHandler(OperationStatus status, uint value, uint value2, object callbackParam)
        {
            m_messenger.Send(new ProgrammingStatusChangeMessage($"Erasing block: {value}"));
            return 1;
        }

        /// <summary>
        /// Because of the short-circuit in ProgramDevice, at most one step fails per run, so this
        /// holds that step's exception.
        /// </summary>
        private void HandleException(Exception ex)
        {
            m_programmingException = ex;
            m_logger.Error(ex);
        }

        private void PostStatusMessage(string msg)
        {
            m_messenger.Send(new ProgrammingStatusChangeMessage(msg));
        }

        private bool Program(string filename)
        {
            try
            {
                // Writes the file to the device, reporting progress through ProgrammingHandler;
                // the status text that follows mentions verifying because ProgramDevice calls
                // Verify next.
                m_device.Program2(
                    filename,
                    0,
                    0,
                    0,
                    1,
                    new List<ProductionTask>().ToArray(),
                    0,
                    0,
                    new PROGRESSFUNC(ProgrammingHandler),
                    null);

                PostStatusMessage("Programming Complete, Verifying...");

                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        private int ProgrammingHandler(OperationStatus status, uint value, uint value2, object callbackParam)
        {
            m_messenger.Send(new ProgrammingStatusChangeMessage($"Programming block: {value}"));
            return 1;
        }

        private bool Verify(string filename)
        {
            try
            {
                // Checks the device against the same file; any exception from the library becomes
                // a false result in the catch below.
                m_device.Verify(
                    filename,
                    1,
                    new PROGRESSFUNC(VerifyingHandler),
                    null);

                PostStatusMessage("Verification Complete...");

                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                return false;
            }
        }

        private int VerifyingHandler(OperationStatus status, uint value, uint value2, object callbackParam)
        {
            m_messenger.Send(new ProgrammingStatusChangeMessage($"Verifying block: {value}"));
            return 1;
        }
    }
}
