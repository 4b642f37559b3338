// Stand-in for the scale indicator (the device cannot be had here): a plain TCP server on
// 127.0.0.1 speaking the text protocol that Core's ClsImDriver and IndicatorCommunicationsTCP speak.
// "NAME" reads a value, "NAME=value" sets one ("OK"), "??" answers an unknown name, and a set outside
// setup mode answers "?? Privs Error!". A PASSCALC set (the unlock password) is always refused with
// "?? Error!", leaving the seed and ISLOCKED as they are: this stand-in cannot check one. Each reply
// ends in CR, with no echo. "S" answers a stream frame built from the state: the static format in
// FORKMODE=STATIC, else the in-motion pipe-delimited format. Start it with
// `dotnet run --project stubs/IndicatorDevice [port]` (default 10001).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IndicatorDevice
{
    public sealed class IndicatorDevice : IDisposable
    {
        private readonly TcpListener m_listener;

        public IndicatorDevice(int port = 0)
        {
            foreach (var name in new[] { "SC1.ZERO", "SC1.TARE", "SC1.CLRTARE", "IMCLEAR", "DIA.CLEAR", "EX", "KPRINT" })
            {
                State[name] = "OK";
            }
            State["SC1.CAPACITY"] = "1000|5|lb";
            State["SC1.PRI.UNITS"] = "lb";
            State["SC1.ZRANGE"] = "2";
            State["FORKMODE"] = "STATIC";
            State["ISLOCKED"] = "NO";
            State["PASSCALC"] = "4711";
            State["MODE"] = "1";
            State["MODES"] = "1|2|3";
            State["VERSION"] = "1.00";
            State["SERIAL_NUMBER"] = "123456";
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public ConcurrentDictionary<string, string> State { get; } = new ConcurrentDictionary<string, string>();

        public bool SetupMode { get; set; } = true;

        public double Weight { get; set; } = 250;

        public bool InMotion { get; set; }

        public int PrintCount;

        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();

        public int Port => ((IPEndPoint)m_listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            using (var device = new IndicatorDevice(args.Length > 0 ? int.Parse(args[0]) : 10001))
            {
                Console.WriteLine($"Indicator stand-in on 127.0.0.1:{device.Port}; Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => m_listener.Stop();

        public string Answer(string line)
        {
            Received.Enqueue(line);
            if (line == "S") return BuildFrame();
            var parts = line.Split(new[] { '=' }, 2);
            var name = parts[0].ToUpperInvariant();
            if (!State.ContainsKey(name)) return "??";
            if (parts.Length == 1)
            {
                if (name == "SC1.ZERO") Weight = 0;
                if (name == "KPRINT") Interlocked.Increment(ref PrintCount);
                return State[name];
            }
            if (name == "PASSCALC") return "?? Error!";
            if (!SetupMode) return "?? Privs Error!";
            State[name] = parts[1];
            return "OK";
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = m_listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
            catch (ObjectDisposedException)
            {
                // stopped
            }
            catch (InvalidOperationException)
            {
                // stopped before this thread first accepted
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var line = new StringBuilder();
                var buffer = new byte[256];
                int read;
                try
                {
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        foreach (var c in Encoding.ASCII.GetString(buffer, 0, read))
                        {
                            if (c != '\r' && c != '\n')
                            {
                                line.Append(c);
                                continue;
                            }
                            if (line.Length == 0) continue;
                            var reply = Encoding.ASCII.GetBytes(Answer(line.ToString()) + "\r");
                            line.Clear();
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (Exception e) when (e is System.IO.IOException || e is SocketException)
                {
                    // client gone
                }
            }
        }

        private string BuildFrame()
        {
            var weight = Weight.ToString("0.0", CultureInfo.InvariantCulture).PadLeft(7) + " " + State["SC1.PRI.UNITS"].PadLeft(2);
            var zero = Weight == 0 ? "Z" : " ";
            var motion = InMotion ? "M" : " ";
            var serial = State["SERIAL_NUMBER"].PadLeft(6);
            var frame = State["FORKMODE"] == "STATIC"
                ? $" G {weight}  {zero}  {motion} {"0",7} {"0",7}{"",14}{serial} "
                : $"G|{weight}| |{zero}| |{motion}|  0.0|  0.0|G|{weight}|C|{serial}|X|";
            return frame + Crc16(frame).ToString("X4") + (frame.EndsWith("|") ? "" : " ");
        }

        private static int Crc16(string data)
        {
            var crc = 0xFFFF;
            foreach (var b in Encoding.ASCII.GetBytes(data))
            {
                crc ^= b << 8;
                for (var i = 0; i < 8; i++) crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
            }
            return crc;
        }
    }
}
