/*
 * Settable description of a command request; the constructor sets the three string properties to
 * empty strings rather than null and sets a 2000 ms response timeout.
 */
using Core.Model;
using System;

namespace Core.IO
{
    public class ClientCommandRequest
    {
        public ClientCommandRequest()
        {
            Data = string.Empty;
            SetValue = string.Empty;
            SendDataToDevice = string.Empty;
            ResponseTimeout = TimeSpan.FromMilliseconds(2000);
        }
        public CommandRequestType CommandRequestType { get; set; }
        public CommandType CommandType { get; set; }
        public string Data { get; set; }
        public TimeSpan ResponseTimeout { get; set; }
        public string SendDataToDevice { get; set; }
        public string SetValue { get; set; }
    }
}
