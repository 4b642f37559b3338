// Stand-in for the scale indicator that the service at apiAddress commands (a device, not in this code
// base): an in-memory indicator answering the text protocol that Core's ClsImDriver speaks ("NAME\r\n"
// reads, "NAME=value\r\n" sets; the reply is "NAME=value", "NAME=OK" or an error text, "??" for a name it
// does not know) from state that the commands change, and reporting that state as the service's snapshot.
namespace ApiService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using Core.Enums;
    using Core.IO;
    using Core.Model;
    using Core.Parsers;

    public class Indicator : IIndicatorCommunicationsAdapter
    {
        private const string CRLF = "\r\n";
        private const string OK_RESPONSE = "OK";
        private const string ERROR_RESPONSE = "?? Error!";
        private const string RANGE_ERROR_RESPONSE = "?? Range Error!";
        private const string MODE_INVALID_RESPONSE = "?? No Command";
        private const string NOT_CONNECTED_MESSAGE = "Unable to communicate with the scale: no serial port is in use.";

        /// <summary>
        /// The values the indicator holds at start and after RESETCONFIGURATION; a set changes them.
        /// </summary>
        private static readonly IDictionary<string, string> InitialValues = new Dictionary<string, string>
        {
            ["SERIAL_NUMBER"] = "0", ["SC1.UID"] = "0", ["VERSION"] = "1.00",
            ["SC1.CAPACITY"] = "10000|5|lb", ["SC1.PRI.UNITS"] = "LB", ["SC1.ZRANGE"] = "2", ["IMCWTHSD"] = "50", ["ERRTOL"] = "1",
            ["SC1.WVAL"] = "0", ["LC1.TRIM"] = "1.0000", ["LC2.TRIM"] = "1.0000",
            ["LC1.RMV"] = "0.000", ["LC2.RMV"] = "0.000", ["VOLTSPS"] = "12.00", ["VOLTSEXC"] = "5.00",
            ["DIA.CELLCONNECT"] = "0", ["DIA.OVERLOAD"] = "0", ["DIA.UNDERLOAD"] = "0", ["DIA.PS"] = "OK", ["DIA.PSEXC"] = "0",
            ["DIA.SDALL"] = "0.0", ["ZEROCHANGE"] = "0", ["SC1.WLIN.PTS"] = "0",
            ["SC1.WLIN.V1"] = "0", ["SC1.WLIN.V2"] = "0", ["SC1.WLIN.V3"] = "0", ["SC1.WLIN.V4"] = "0", ["SC1.WLIN.V5"] = "0",
            ["SC1.WLIN.W1"] = "0", ["SC1.WLIN.W2"] = "0", ["SC1.WLIN.W3"] = "0", ["SC1.WLIN.W4"] = "0", ["SC1.WLIN.W5"] = "0",
            ["FORKMODE"] = "STATIC", ["MODE"] = "Default", ["MODES"] = "Default", ["ISLOCKED"] = "NO", ["PASSCALC"] = "12345"
        };

        /// <summary>
        /// Values the indicator only reports. PASSCALC is read for its seed; a password set to it is
        /// refused, as this stand-in cannot check one.
        /// </summary>
        private static readonly ISet<string> ReadOnlyNames = new HashSet<string> { "VERSION", "SC1.CAPACITY", "MODES", "ISLOCKED", "PASSCALC" };

        /// <summary>
        /// The diagnostic flags that DIA.CLEAR clears, each with the event it raises while set.
        /// </summary>
        private static readonly IDictionary<string, DiagnosticStatus> DiagnosticFlags = new Dictionary<string, DiagnosticStatus>
        {
            ["DIA.CELLCONNECT"] = DiagnosticStatus.CellConnectionEvent, ["DIA.PS"] = DiagnosticStatus.PowerSupplyEvent,
            ["DIA.PSEXC"] = DiagnosticStatus.ExcitationEvent, ["DIA.UNDERLOAD"] = DiagnosticStatus.CellUnderloadEvent,
            ["DIA.OVERLOAD"] = DiagnosticStatus.CellOverloadEvent
        };

        /// <summary>
        /// Commands that do something rather than hold a value; each returns the whole reply.
        /// </summary>
        private readonly IDictionary<string, Func<string, string>> m_commands;

        private double m_zero;
        private double m_pitchZero;
        private double m_rollZero;

        public Indicator()
        {
            Values = new Dictionary<string, string>(InitialValues);
            m_commands = new Dictionary<string, Func<string, string>>
            {
                ["SC1.ZERO"] = Do(() => m_zero = Load), ["SC1.REZERO"] = Do(() => m_zero = Load), ["SC1.CAL0"] = Do(() => m_zero = Load),
                ["IMCLEAR"] = Do(() => InMotion = false),
                ["DIA.CLEAR"] = Do(() => Reset(DiagnosticFlags.ContainsKey)),
                ["ANGLEZERO"] = Do(() => { m_pitchZero = Pitch; m_rollZero = Roll; }),
                ["SC1.WLIN.CLEAR"] = Do(() => Reset(name => name.StartsWith("SC1.WLIN."))),
                ["RESETCONFIGURATION"] = Do(() => Reset(name => true)),
                ["DUMPALL"] = name => Dump(x => true),
                ["DUMP.CAL"] = name => Dump(x => x.StartsWith("SC1.WLIN.") || x.EndsWith(".TRIM") || x == "SC1.WVAL"),
                ["DUMPALLPM"] = name => Dump(x => x.StartsWith("DIA.") || x.StartsWith("VOLTS") || x.EndsWith(".RMV"))
            };
            foreach (var name in new[] { "EX", "SC1.CAL1", "SC1.CAL2", "SC1.NORM", "CAL0F", "CAL0B", "WGTREF", "WREFPOS", "WREFNEG",
                "SC1.WLIN.C1", "SC1.WLIN.C2", "SC1.WLIN.C3", "SC1.WLIN.C4", "SC1.WLIN.C5", "SC1.TRIMDONE", "SC1.PITCHERRDONE" })
            {
                // Each of these only replies NAME=OK: in this stub they change no value and no
                // zero, so a later read or snapshot is the same as before.
                m_commands[name] = Do(() => { });
            }
        }

        /// <summary>The values by command name (SC1.PRI.UNITS, DIA.OVERLOAD, ...).</summary>
        public IDictionary<string, string> Values { get; }

        /// <summary>The load on the forks; the weight reported is this less the last zero.</summary>
        public double Load { get; set; } = 15;

        public bool InMotion { get; set; }

        public double Pitch { get; set; }

        public double Roll { get; set; }

        public DeviceType DeviceType { get; set; } = DeviceType.GrayJBox;

        /// <summary>False while the scale communications settings name no serial port.</summary>
        public bool IsConnected { get; set; } = true;

        /// <summary>
        /// Empty: this stub opens no port or connection, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        public CommandResponse ProcessRequest(CommandRequest commandRequest)
        {
            if (!IsConnected)
            {
                // While IsConnected is false, every request gets this one invalid response,
                // whatever command it carries.
                return commandRequest.CreateInvalidResponse(NOT_CONNECTED_MESSAGE);
            }

            return new CommandResponse
            {
                IsValid = true,
                CommandType = commandRequest.CommandType,
                CommandRequestType = commandRequest.CommandRequestType,
                SendDataToDevice = commandRequest.SendDataToDevice,
                UnprocessedResponse = Answer(commandRequest.SendDataToDevice)
            };
        }

        public ClsmSnapshot GetSnapshot()
        {
            if (!IsConnected)
            {
                return new ClsmSnapshot();
            }

            // The live, gross and in-motion weights are all this one value, and ScaleErrorStatus,
            // WeighMode and NtepStatus below are fixed in this stub; for example, Load 15 after a
            // zero taken at Load 10 reports 5 for all three.
            var weight = Load - m_zero;
            var isInMotionMode = Parse(ForkliftMode.Unparsable, "FORKMODE") == ForkliftMode.InMotion;
            // A flag counts as raised when its value differs from its initial one, and only one
            // raised flag's event is reported; DIA.OVERLOAD=1 gives CellOverloadEvent until
            // DIA.CLEAR or RESETCONFIGURATION restores it.
            var diagnosticFlag = DiagnosticFlags.FirstOrDefault(x => Values[x.Key] != InitialValues[x.Key]).Key;
            return new ClsmSnapshot
            {
                IsValid = true,
                DateTime = DateTime.Now,
                ScaleSerialNumber = Values["SERIAL_NUMBER"],
                LiveWeight = weight,
                LiveWeightString = Format(weight),
                GrossWeight = weight,
                GrossWeightString = Format(weight),
                InMotionWeight = weight,
                InMotionWeightString = Format(weight),
                CaptureMode = isInMotionMode ? CaptureMode.InMotionWeight : CaptureMode.LiveWeight,
                ForkliftModeToken = isInMotionMode ? ForkliftModeToken.InMotion : ForkliftModeToken.Static,
                MotionStatus = InMotion ? MotionStatus.InMotion : MotionStatus.NotInMotion,
                ScaleErrorStatus = ScaleErrorStatus.NoError,
                CenterOfZero = weight == 0 ? CenterOfZero.CenterOfZero : CenterOfZero.NotCenterOfZero,
                DiagnosticStatus = diagnosticFlag == null ? DiagnosticStatus.NoError : DiagnosticFlags[diagnosticFlag],
                WeighMode = WeighMode.Gross,
                Units = Parse(PrimaryUnits.Unparsable, "SC1.PRI.UNITS") == PrimaryUnits.Kilograms ? Units.Kilograms : Units.Pounds,
                NtepStatus = NtepStatus.Ntep,
                PitchAngle = Pitch - m_pitchZero,
                PitchDisplayString = Format(Pitch - m_pitchZero),
                RollAngle = Roll - m_rollZero,
                RollDisplayString = Format(Roll - m_rollZero)
            };
        }

        /// <summary>
        /// The indicator data as Core's IndicatorDataEngine shapes it from a snapshot.
        /// </summary>
        public IndicatorViewModelData GetIndicatorData()
        {
            var snapshot = GetSnapshot();
            var indicatorData = new IndicatorViewModelData(snapshot);
            if (snapshot.IsValid)
            {
                var capacity = Values["SC1.CAPACITY"].Split('|');
                // With the initial "10000|5|lb" this gives "10000 lb x 5 lb"; a capacity with
                // fewer than three parts throws, and SC1.CAPACITY is read-only to Answer.
                indicatorData.CapacityCountBy = $"{capacity[0]} {capacity[2]} x {capacity[1]} {capacity[2]}";
                indicatorData.ForkliftMode = Parse(ForkliftMode.Unparsable, "FORKMODE");
                indicatorData.DeviceType = DeviceType;
                indicatorData.IsLocked = Parse(IsLocked.Unparsable, "ISLOCKED");
            }

            return indicatorData;
        }

        private string Answer(string sent)
        {
            var line = sent.Trim();
            if (line.Length == 0)
            {
                return string.Empty;
            }

            var equals = line.IndexOf('=');
            var name = (equals < 0 ? line : line.Substring(0, equals)).Trim().ToUpperInvariant();
            if (m_commands.TryGetValue(name, out var command))
            {
                return command(name);
            }

            if (!Values.ContainsKey(name))
            {
                return "??" + CRLF;
            }

            if (equals < 0)
            {
                return Reply(name, Values[name]);
            }

            var value = line.Substring(equals + 1).Trim();
            if (ReadOnlyNames.Contains(name))
            {
                return Reply(name, ERROR_RESPONSE);
            }

            if (value.Length == 0)
            {
                return Reply(name, RANGE_ERROR_RESPONSE);
            }

            if (name == "MODE" && !Values["MODES"].Split('|').Contains(value))
            {
                return Reply(name, MODE_INVALID_RESPONSE);
            }

            Values[name] = value;
            return Reply(name, OK_RESPONSE);
        }

        private static Func<string, string> Do(Action action)
        {
            return name =>
            {
                action();
                return Reply(name, OK_RESPONSE);
            };
        }

        private string Dump(Func<string, bool> isIncluded)
        {
            var dump = new StringBuilder();
            foreach (var value in Values.Where(x => isIncluded(x.Key)))
            {
                dump.Append(Reply(value.Key, value.Value));
            }

            return dump.ToString();
        }

        private static string Format(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private T Parse<T>(T unparsable, string name) where T : struct, IConvertible
        {
            return new EnumEvaluator<T>().ParseEnum(Values[name], unparsable);
        }

        private static string Reply(string name, string value)
        {
            return name + "=" + value + CRLF;
        }

        private void Reset(Func<string, bool> isIncluded)
        {
            foreach (var name in InitialValues.Keys.Where(isIncluded))
            {
                Values[name] = InitialValues[name];
            }
        }
    }
}
