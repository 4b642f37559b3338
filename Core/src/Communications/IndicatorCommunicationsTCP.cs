/*
 * Provides a TCP link to an indicator device. The constructors check and store a remote endpoint
 * and create an IPv4 stream socket that is not yet connected; Open connects, and Close or Dispose
 * shuts it down. Each query method wraps the socket in a NetworkStream that does not own it and
 * builds a receive processor, either a fixed wait delay or a timeout with line terminators. It
 * forwards the processor's Receiving events through OnReceiving and runs WriteCommandToDevice on a
 * task whose result the caller waits for. The sending methods throw InvalidOperationException
 * unless IsOpen finds a live connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Communications {
  public class IndicatorCommunicationsTCP : IndicatorCommunications, IIndicatorCommunications, IDisposable {
    /// <summary>
    /// Set once the first Dispose call runs, so later calls do nothing.
    /// </summary>
    private bool _disposed = false;
    private IPEndPoint _remoteEndpoint = null;
    private Socket _socket = null;

    public IndicatorCommunicationsTCP(IPEndPoint remoteEndpoint, StreamWriter commLogStream) : base(commLogStream) {
      if (remoteEndpoint == null)
        throw new ArgumentNullException("remoteEndpoint can not be null");
      _remoteEndpoint = remoteEndpoint;
      // The socket is created here but not connected; Open creates a fresh socket and connects
      // that one.
      InitializeSocket();
    }

    public IndicatorCommunicationsTCP(IPAddress ipAddress, int port, StreamWriter commLogStream) : base(commLogStream) {
      if (ipAddress == null)
        throw new ArgumentNullException("ipAddress can not be null");
      // Valid ports run from 0 to 65535 inclusive; anything outside fails before an endpoint is
      // built.
      if (port < 0 || port > 65535)
        throw new ArgumentOutOfRangeException("port is out of range.");
      _remoteEndpoint = new IPEndPoint(ipAddress, port);
      InitializeSocket();
    }

    public IndicatorCommunicationsTCP(string ipAddress, int port, StreamWriter commLogStream) : base(commLogStream) {
      if (ipAddress == null)
        throw new ArgumentNullException("IpAddress can not be null");
      if (ipAddress == string.Empty)
        throw new ArgumentOutOfRangeException("ipAddress can not be an empty string");
      if (port < 0 || port > 65535)
        throw new ArgumentOutOfRangeException("port is out of range.");
      // IPAddress.Parse accepts only address text, not host names, and throws FormatException on
      // anything else.
      _remoteEndpoint = new IPEndPoint(IPAddress.Parse(ipAddress), port);
      InitializeSocket();
    }

    /// <summary>
    /// Called with true from Dispose, it closes the socket and suppresses finalization; called with
    /// false from the finalizer, it only marks the instance disposed and leaves the socket alone.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (_disposed)
        return;

      if (disposing) {
        // clear any managed resources
        Close();
        // this instance won't need to be finalized
        GC.SuppressFinalize(this);
      }

      _disposed = true;
    }

    /// <summary>
    /// characterDelay is not used here: the whole string is encoded with the base class Encoding
    /// and written in one call. An empty string skips the write but is still returned.
    /// </summary>
    protected override string SendDataImpl(string data, int characterDelay) {
      try {
        if (data != string.Empty) {
          byte[] bytes = Encoding.GetBytes(data);
          // ownsSocket is false, so disposing this stream leaves the socket open for later calls.
          using (NetworkStream networkStream = new NetworkStream(_socket, false)) {
            networkStream.Write(bytes, 0, bytes.Length);
            networkStream.Flush();
          }
        }
        return data;
      }
      catch (Exception e) {
        // Any failure, including encoding or write errors, reaches the caller as a
        // CommunicationsException with the original as its inner exception.
        throw new CommunicationsException("There was a problem sending data to the remote device.", e);
      }
    }

    protected override string WriteCommandToDevice(string command, int characterDelay, bool removeEcho, ReceiveProcessor receiveProcessor) {
      Console.WriteLine("tId:" + Thread.CurrentThread.ManagedThreadId.ToString());
      StringBuilder commandResponse = new StringBuilder(255);
      string data = command;
      
      WriteCommLog(data, true);
      SendData(data, characterDelay);
      
      // Waits 50 ms after sending before the first read.
      Thread.Sleep(50);
      
      // Get command echo
      string returnValue = "";
      bool receivedNoEcho = false;
      // The loop repeats only while echo removal is on, the stripped text is empty, something was
      // received, and the processor reports Success. If a read returns only the echoed command,
      // StripEcho leaves "" and another read follows; if nothing at all arrives, the loop ends and
      // returns "".
      do {
        receiveProcessor.Receive(commandResponse, data);
        string commResult = commandResponse.ToString();
        WriteCommLog(commResult, false);
        if (removeEcho) {
          string strippedData = StripEcho(command, commResult);
          if (strippedData.Length == 0 && commResult.Length > 0)
            receivedNoEcho = true;
          returnValue = strippedData;
        } else {
          // Without echo removal, the raw text of a single read is returned.
          returnValue = commResult;
          break;
        }
      } while (returnValue.Length == 0 && receivedNoEcho && receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success);
      
      return returnValue;
    }

    ~IndicatorCommunicationsTCP() {
      Dispose(false);
    }

    private void InitializeSocket() {
      // Only IPv4 endpoints can be used with this socket.
      _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
    }
    
    #region IDisposable Members

    /// <summary>
    /// Shutdown fails on a socket that never connected, so that error is ignored. Setting the field
    /// to null makes IsOpen false and makes Open build a new socket.
    /// </summary>
    public void Close() {
      if (_socket != null) {
        try {
          _socket.Shutdown(SocketShutdown.Both);
        }
        catch (SocketException) {
          // The connection is already gone or was never made; closing still follows.
        }
        _socket.Close();
        _socket = null;
      }
    }

    public void Dispose() {
      Dispose(true);
    }

    #endregion

    public string GetNonTerminatedData(string command) {
      TimeSpan waitDelay = TimeSpan.FromMilliseconds(400);
      // Defaults: no character delay, echo removed, and a 400 ms wait for the reply to settle.
      return GetNonTerminatedData(command, 0, true, waitDelay);
    }

    public string GetNonTerminatedData(string command, int characterDelay, bool removeEcho, TimeSpan waitDelay) {
      if (!IsOpen)
        throw new InvalidOperationException("Can not send while the connection is closed.");
      // The stream stays alive for the whole exchange because GetResult blocks inside the using
      // block.
      using (var networkStream = new NetworkStream(_socket, false)) {
        var receiveProcessor = new WaitDelayTCPReceiveProcessor(waitDelay, networkStream, this.Encoding);
        receiveProcessor.Receiving += (object sender, ReceivingEventArgs e) => OnReceiving(e);
        // start the task to write the command, and wait for the response
        var task = new Task<string>(() => WriteCommandToDevice(command, characterDelay, removeEcho, receiveProcessor));
        task.Start();
        var awaiter = task.GetAwaiter();
        // GetResult blocks the calling thread until the task finishes and rethrows the task's
        // exception directly rather than wrapped in an AggregateException.
        return awaiter.GetResult();
      }
    }

    public string GetTerminatedData(string command) {
      TimeSpan responseTimeout = TimeSpan.FromMilliseconds(10000);
      // Defaults: a 10 second timeout, with "\r\n" and then "\r" as terminators.
      var terminators = new List<string>();
      terminators.Add("\r\n");
      terminators.Add("\r");
      return GetTerminatedData(command, 0, responseTimeout, terminators);
    }

    public string GetTerminatedData(string command, int characterDelay, TimeSpan responseTimeout, List<string> terminators) {
      if (!IsOpen)
        throw new InvalidOperationException("Can not send while the connection is closed.");
      var response = new StringBuilder(255);
      using (var networkStream = new NetworkStream(_socket, false)) {
        var receiveProcessor = new ResponseTimeoutTCPReceiveProcessor(responseTimeout, terminators, networkStream, this.Encoding);
        receiveProcessor.Receiving += (object sender, ReceivingEventArgs e) => OnReceiving(e);

        var task = new Task<string>(() => WriteCommandToDevice(command, characterDelay, true, receiveProcessor));
        task.Start();
        var awaiter = task.GetAwaiter();
        return awaiter.GetResult();
      }
    }

    public void Open() {
      // Connect throws SocketException when the device cannot be reached.
      if (!IsOpen) {
        InitializeSocket();
        _socket.Connect(_remoteEndpoint);
      }
    }

    public bool SendImmediateCommand(string command) {
      TimeSpan responseTimeout = TimeSpan.FromMilliseconds(10000);
      return SendImmediateCommand(command, 0, responseTimeout, 5);
    }

    /// <summary>
    /// The same receive processor serves every attempt. The loop stops with true on "OK\r", stops
    /// with false on one of the listed error replies, and otherwise retries. With maxRetryCount 5,
    /// retryCount runs from 0 to 5, so there are up to six sends.
    /// </summary>
    public bool SendImmediateCommand(string command, int characterDelay, TimeSpan responseTimeout, int maxRetryCount) {
      if (!IsOpen)
        throw new InvalidOperationException("Can not send while the connection is closed.");

      int retryCount = 0;
      bool returnValue = false;
      StringBuilder response = new StringBuilder(255);
      var terminators = new List<string>();
      terminators.Add("\r\n");
      terminators.Add("\r");
      using (var networkStream = new NetworkStream(_socket, false)) {
        var receiveProcessor = new ResponseTimeoutTCPReceiveProcessor(responseTimeout, terminators, networkStream, this.Encoding);
        receiveProcessor.Receiving += (object sender, ReceivingEventArgs e) => OnReceiving(e);
        do {
          var task = new Task<string>(() => 
            WriteCommandToDevice(command, characterDelay, true, receiveProcessor));
          task.Start();
          string result = task.GetAwaiter().GetResult();
          if (result.Contains("OK\r")) {
            returnValue = true;
            break;
          }
          else if (result.Contains("??\r") || result.Contains("? Unknown Command\r") || result.Contains("? Bad Parameter\r"))
            break;
          retryCount++;
        } while (retryCount <= maxRetryCount);
      }

      return returnValue;
    }

    //--------------------------------------------------------------------------
    // Properties

    public override bool IsInSetupMode {
      get { 
       // True only when the device answers this command with "OK\r".
       return IsOpen && SendImmediateCommand(PrepareOutgoingCommand("KNIX"));
      }
    }

    /// <summary>
    /// Sends zero bytes in non-blocking mode to probe the connection. Winsock error 10035 means the
    /// send would block, which still counts as connected. The original blocking mode is restored in
    /// finally.
    /// </summary>
    public override bool IsOpen {
      get {
        if (_socket == null)
          return false;

        bool blocking = _socket.Blocking;
        try {
          byte[] tmp = new byte[1];
          _socket.Blocking = false;
          _socket.Send(tmp, 0, SocketFlags.None);
          return true;
        }
        catch (SocketException e) {
          if (e.NativeErrorCode.Equals(10035))
            return true;
          else
            return false;
        }
        catch (Exception) {
          return false;
        }
        finally {
          _socket.Blocking = blocking;
        }
      }
    }

    public bool IsStreaming {
      get {
        if (IsOpen) {
          int intRead = -1;
          // Reads one character with a 1 second timeout after a 50 ms pause. A character that
          // arrives means the device is streaming, and that character is consumed. The timeout is
          // reset to 0 (infinite) afterwards, and disposing the reader and stream leaves the
          // socket open.
          _socket.ReceiveTimeout = 1000;
          using (var networkStream = new NetworkStream(_socket, false)) {
            using (var readerStream = new StreamReader(networkStream)) {
              Thread.Sleep(50);
              try {
                intRead = readerStream.Read();
              }
              catch (IOException) { // This will be thrown if there is no data there to read.
              }
              finally {
                _socket.ReceiveTimeout = 0;
              }
              return intRead != -1;
            }
          }
        }
        else {
          return false;
        }
      }
    }
  }
}
