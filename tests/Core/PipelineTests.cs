/*
 * Runs the indicator communication pipeline against a device reached over TCP on the loopback
 * interface: a link built from saved settings, the dispatcher that turns typed commands into
 * device strings and classifies the replies, the failure paths for a silent or absent device, and
 * the EDP text service built on the dispatcher. Each test builds its own Indicator in a using
 * block. Results are checked by returned value or CommandResponseType, and on the device side
 * through Device.State, with SetupMode turned off to make sets fail.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Core.Communications;
using Core.IO;
using Core.Model;
using Core.Services.Edp;
using Core.Settings;
using Core.IO.Drivers.ClsIM;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so these tests never run in
    /// parallel with StreamFrameTests.
    /// </summary>
    [Collection("Indicator")]
    public class PipelineTests
    {
        // The link is built from the saved settings and reads and sets values on the device.
        [Fact]
        public void TcpLink_FromSavedSettings_ReadsAndSetsValues()
        {
            using (var indicator = new Indicator())
            {
                // Read back through a new store: the saved port wins over the default given here.
                var saved = new CommunicationsSettings(new XmlSettings("Tests", indicator.SettingsFile), "127.0.0.1", 1);
                // This holds only if the settings file already stores the device's port, since the
                // default passed above is 1.
                Assert.Equal(indicator.Device.Port, saved.TcpPort);

                using (var link = new CommunicationsFactory(Indicator.Log, saved).GetCommunications(null))
                {
                    link.Open();
                    Assert.IsType<IndicatorCommunicationsTCP>(link);
                    // A terminated read returns the reply with its carriage return kept, so the
                    // device's value 2 comes back as "2\r".
                    Assert.Equal("2\r", link.GetTerminatedData("SC1.ZRANGE\r\n"));
                    Assert.True(link.SendImmediateCommand("SC1.ZRANGE=5\r\n"));
                    Assert.Equal("5", indicator.Device.State["SC1.ZRANGE"]);
                    Assert.False(link.SendImmediateCommand("NOSUCH=1\r\n"));
                }
            }
        }

        // A get returns the device's value, a set returns OK.
        [Fact]
        public async Task Dispatcher_GetsAndSetsThroughEndpointDriverAndEvaluator()
        {
            using (var indicator = new Indicator())
            {
                // The processed reply for this command is three values joined by '|', here 1000, 5
                // and lb.
                var get = await indicator.Dispatcher.RequestValueAsync(CommandType.CapacityCountBy);
                Assert.True(get.IsValid);
                Assert.Equal(CommandResponseType.Data, get.CommandResponseType);
                Assert.Equal("1000|5|lb", get.ProcessedResponse);

                // A set is answered with Ok rather than Data, and reading the command back returns
                // the bare value "5".
                var set = await indicator.Dispatcher.RequestSetAsync(CommandType.ZeroRange, "5");
                Assert.Equal(CommandResponseType.Ok, set.CommandResponseType);
                Assert.Equal("5", await indicator.Dispatcher.RequestCommandValueAsync(CommandType.ZeroRange));
            }
        }

        /// <summary>
        /// Error replies come back invalid, with a type and a user message, for a refused set, an
        /// unknown command and a command the driver cannot express.
        /// </summary>
        [Fact]
        public async Task Dispatcher_ErrorRepliesAreInvalidWithTheEvaluatorsMessage()
        {
            using (var indicator = new Indicator())
            {
                indicator.Device.SetupMode = false;
                var privs = await indicator.Dispatcher.RequestSetAsync(CommandType.ZeroRange, "5");
                Assert.False(privs.IsValid);
                Assert.Equal(CommandResponseType.PrivilegeError, privs.CommandResponseType);
                Assert.Equal("Please set the scale into setup mode.", privs.UserMessage);

                var unknown = await indicator.Dispatcher.RequestTerminatedDataAsync("NOSUCH");
                Assert.Equal(CommandResponseType.UnknownCommandError, unknown.CommandResponseType);

                // A command the driver has no string for never reaches the device.
                var notImplemented = await indicator.Dispatcher.RequestValueAsync(CommandType.NotImplemented);
                Assert.False(notImplemented.IsValid);
                Assert.Contains("not implemented by driver", notImplemented.UserMessage);
            }
        }

        /// <summary>
        /// A listener that accepts but never answers gives NoResponseError after ResponseTimeout;
        /// once it is stopped, the reply's message starts with "Comms Error:".
        /// </summary>
        [Fact]
        public async Task Dispatcher_SilentDeviceTimesOutAndClosedPortFails()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                using (var indicator = new Indicator(((IPEndPoint)silent.LocalEndpoint).Port))
                {
                    // EnqueueRequestAsync takes a full request, so the timeout can be cut to 200
                    // ms and the test stays short.
                    var request = new CommandRequest
                    {
                        CommandType = CommandType.Mode, CommandRequestType = CommandRequestType.GetTerminatedCommand,
                        ResponseTimeout = TimeSpan.FromMilliseconds(200)
                    };
                    var response = await indicator.Dispatcher.EnqueueRequestAsync(request);
                    Assert.False(response.IsValid);
                    Assert.Equal(CommandResponseType.NoResponseError, response.CommandResponseType);
                }
            }
            finally
            {
                // Stopping in finally frees the listener even if an assertion fails, and leaves
                // its port closed for the second block.
                silent.Stop();
            }

            using (var indicator = new Indicator(((IPEndPoint)silent.LocalEndpoint).Port))
            {
                var response = await indicator.Dispatcher.RequestValueAsync(CommandType.Mode);
                Assert.False(response.IsValid);
                Assert.StartsWith("Comms Error:", response.UserMessage);
            }
        }

        // A device that echoes the command and then stays silent times out instead of being read for ever.
        [Fact]
        public void TcpLink_EchoWithoutReply_TimesOut()
        {
            var echo = new TcpListener(IPAddress.Loopback, 0);
            echo.Start();
            try
            {
                Task.Run(() =>
                {
                    var stream = echo.AcceptTcpClient().GetStream();
                    var buffer = new byte[64];
                    // One Read of up to 64 bytes is written straight back, so the link sees its
                    // own "MODE\r" echoed and then nothing more.
                    stream.Write(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                });
                using (var link = new IndicatorCommunicationsTCP(IPAddress.Loopback, ((IPEndPoint)echo.LocalEndpoint).Port, null))
                {
                    link.Open();
                    // Run on a task so that a read that never ends shows up as a failed Wait below
                    // instead of blocking the test run.
                    var reply = Task.Run(() => link.GetTerminatedData("MODE\r", 0, TimeSpan.FromMilliseconds(200), new List<string> {"\r"}));
                    Assert.True(reply.Wait(TimeSpan.FromSeconds(5)));
                    // The echo also ends with the "\r" terminator, yet the result is empty, so the
                    // echoed command is not taken as the reply.
                    Assert.Equal("", reply.Result);
                }
            }
            finally
            {
                echo.Stop();
            }
        }

        // EDP text commands through the parser, the driver and the dispatcher.
        [Fact]
        public async Task EdpCommandService_ReadsSetsAndRefuses()
        {
            using (var indicator = new Indicator())
            {
                // ProcessAsync returns a pair: the error text first and the device reply second.
                var service = new EdpCommandService(new EdpCommandParser(new AllowedEdpCommands(new ClsImEdpCommands())),
                    indicator.Driver, indicator.Dispatcher);

                // Lower-case input is accepted, as the error for "sx" naming 'SX' also shows, and
                // a trailing "=" with no value reads rather than sets.
                Assert.Equal(("", "2\r"), await service.ProcessAsync("sc1.zrange"));
                Assert.Equal(("", "2\r"), await service.ProcessAsync("SC1.ZRANGE="));
                Assert.Equal(("", "OK\r"), await service.ProcessAsync("SC1.ZRANGE=7"));
                Assert.Equal("7", indicator.Device.State["SC1.ZRANGE"]);

                Assert.Equal(("Edp command 'SX' in request 'sx' is not supported.", ""), await service.ProcessAsync("sx"));
                indicator.Device.SetupMode = false;
                Assert.Equal(("?? Privs Error!\r", "?? Privs Error!\r"), await service.ProcessAsync("SC1.ZRANGE=8"));
            }
        }
    }
}
