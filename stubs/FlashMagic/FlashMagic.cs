// Stand-in for ESA's FlashMagic library (ESA.FlashMagic.ARM / ESA.FlashMagic.Common), which is not served
// on NuGet, for the members that iQube2FirmwareUpdate calls. The flash device cannot be had here: Connect
// opens the serial port it is given (System.IO.Ports) and the device's flash is kept in memory. Erase, Program2
// and Verify really read the Intel HEX file given to them, check each record's checksum, write and compare that
// memory, and report progress block by block through the callback. Failures are thrown, as the callers expect.
namespace ESA.FlashMagic.Common
{
    /// <summary>What a progress callback is told about.</summary>
    public enum OperationStatus
    {
        Erasing,
        Programming,
        Verifying
    }

    /// <summary>Progress callback: value is the block reached, value2 the number of blocks.</summary>
    public delegate int PROGRESSFUNC(OperationStatus status, uint value, uint value2, object callbackParam);

    public enum EraseTypes
    {
        EraseAllFlashAndUserSectors
    }

    public enum HardwareConfigurations
    {
        NONE
    }

    public enum Interfaces
    {
        RS232
    }

    public enum ProtocolOptions
    {
        ChecksumNo
    }

    /// <summary>A production task run after programming; none is run by this stand-in.</summary>
    public class ProductionTask
    {
    }
}

namespace ESA.FlashMagic.ARM
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Ports;

    using ESA.FlashMagic.Common;

    public enum Devices
    {
        LPC2478
    }

    /// <summary>Connection settings.</summary>
    public class COMOptions
    {
        public int osc;
        public string port;
        public int baudrate;
        public Devices selecteddevice;
        public int highspeed;
        public int clocks;
        public int halfduplex;
        public HardwareConfigurations hwconfig;
        public int hwt1;
        public int hwt2;
        public int maxbaudrate;
        public int usinginterface;
        public Interfaces interfacetype;
        public ProtocolOptions protocoloptions;
    }

    /// <summary>An ARM device's on-chip flash, reached over a serial port.</summary>
    public class FlashMagicARM
    {
        private const int BlockSize = 4096;
        private const int FlashSize = 512 * 1024;

        private readonly byte[] m_flash = new byte[FlashSize];
        private SerialPort m_port;
        private int m_timeout = SerialPort.InfiniteTimeout;

        public void SetDefaultTimeouts()
        {
            m_timeout = 5000;
        }

        /// <summary>Opens the port; returns the baud rate connected at.</summary>
        public int Connect(COMOptions options)
        {
            var port = new SerialPort(options.port, options.baudrate)
            {
                ReadTimeout = m_timeout,
                WriteTimeout = m_timeout
            };
            port.Open();
            m_port = port;
            return port.BaudRate;
        }

        public void Disconnect()
        {
            m_port?.Close();
            m_port = null;
        }

        /// <summary>Erases the whole flash (the one erase type called) to 0xFF.</summary>
        public void Erase(EraseTypes eraseType, int[] sectors, int option, PROGRESSFUNC progress, object callbackParam, string filename)
        {
            CheckConnected();
            const uint blocks = FlashSize / BlockSize;
            for (uint block = 0; block < blocks; block++)
            {
                progress?.Invoke(OperationStatus.Erasing, block, blocks, callbackParam);
                Array.Fill(m_flash, (byte)0xFF, (int)block * BlockSize, BlockSize);
            }
        }

        public void Program2(string filename, int option1, int option2, int option3, int option4,
            ProductionTask[] tasks, int option5, int option6, PROGRESSFUNC progress, object callbackParam)
        {
            CheckConnected();
            var image = ReadHexFile(filename);
            ForEachBlock(image, OperationStatus.Programming, progress, callbackParam, (address, data) =>
            {
                // Flash programming can only clear bits.
                m_flash[address] &= data;
            });
        }

        public void Verify(string filename, int option, PROGRESSFUNC progress, object callbackParam)
        {
            CheckConnected();
            var image = ReadHexFile(filename);
            ForEachBlock(image, OperationStatus.Verifying, progress, callbackParam, (address, data) =>
            {
                if (m_flash[address] != data)
                {
                    throw new InvalidDataException(
                        $"Verify failed at 0x{address:X8}: device holds 0x{m_flash[address]:X2}, file 0x{data:X2}");
                }
            });
        }

        private void CheckConnected()
        {
            if (m_port == null || !m_port.IsOpen)
            {
                throw new InvalidOperationException("Not connected to a device");
            }
        }

        private static void ForEachBlock(List<KeyValuePair<int, byte>> image, OperationStatus status,
            PROGRESSFUNC progress, object callbackParam, Action<int, byte> action)
        {
            var blocks = (uint)(FlashSize / BlockSize);
            var lastBlock = -1;
            foreach (var pair in image)
            {
                var block = pair.Key / BlockSize;
                if (block != lastBlock)
                {
                    progress?.Invoke(status, (uint)block, blocks, callbackParam);
                    lastBlock = block;
                }
                action(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Reads an Intel HEX file into (address, byte) pairs in file order; throws on a missing file, a
        /// malformed record, a wrong checksum, an address outside the flash or a missing end record.
        /// </summary>
        private static List<KeyValuePair<int, byte>> ReadHexFile(string filename)
        {
            var image = new List<KeyValuePair<int, byte>>();
            var baseAddress = 0;
            var lineNumber = 0;
            foreach (var line in File.ReadLines(filename))
            {
                lineNumber++;
                var record = line.Trim();
                if (record.Length == 0)
                {
                    continue;
                }

                var bytes = ParseRecord(record, filename, lineNumber);
                var length = bytes[0];
                var address = (bytes[1] << 8) | bytes[2];
                switch (bytes[3])
                {
                    case 0x00:
                        for (var i = 0; i < length; i++)
                        {
                            var target = baseAddress + address + i;
                            if (target < 0 || target >= FlashSize)
                            {
                                throw new InvalidDataException($"{filename} line {lineNumber}: address 0x{target:X8} is outside the flash");
                            }
                            image.Add(new KeyValuePair<int, byte>(target, bytes[4 + i]));
                        }
                        break;
                    case 0x01:
                        return image;
                    case 0x02:
                        baseAddress = ((bytes[4] << 8) | bytes[5]) << 4;
                        break;
                    case 0x04:
                        baseAddress = ((bytes[4] << 8) | bytes[5]) << 16;
                        break;
                    case 0x03:
                    case 0x05:
                        break;
                    default:
                        throw new InvalidDataException($"{filename} line {lineNumber}: unknown record type {bytes[3]:X2}");
                }
            }

            throw new InvalidDataException($"{filename}: no end-of-file record");
        }

        private static byte[] ParseRecord(string record, string filename, int lineNumber)
        {
            if (record[0] != ':' || record.Length < 11 || record.Length % 2 == 0)
            {
                throw new InvalidDataException($"{filename} line {lineNumber}: not an Intel HEX record");
            }

            var bytes = new byte[(record.Length - 1) / 2];
            byte sum = 0;
            for (var i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(record.Substring(1 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    throw new InvalidDataException($"{filename} line {lineNumber}: not an Intel HEX record");
                }
                sum += bytes[i];
            }

            if (bytes.Length != bytes[0] + 5)
            {
                throw new InvalidDataException($"{filename} line {lineNumber}: record length does not match its count");
            }
            if (sum != 0)
            {
                throw new InvalidDataException($"{filename} line {lineNumber}: checksum error");
            }

            return bytes;
        }
    }
}
