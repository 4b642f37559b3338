/*
 * Supplies the fixed table that maps each supported command type to the text the driver sends for
 * it and to how long to wait for a reply. The list is built once per instance, and Get returns
 * that same list rather than a copy, so changes made through it are seen by every later caller of
 * that instance.
 */
namespace Core.IO.Drivers.ClsIM
{
    using System;
    using System.Collections.Generic;

    using Core.Model;

    public class ClsImEdpCommands : IEdpCommands
    {
        private readonly IList<EdpCommandInfo> m_edpCommands;

        /// <summary>
        /// Built once here, so every call to Get on this instance shares the table.
        /// </summary>
        public ClsImEdpCommands()
        {
            m_edpCommands = GetCommandList();
        }

        public IList<EdpCommandInfo> Get()
        {
            return m_edpCommands;
        }

        private static IList<EdpCommandInfo> GetCommandList()
        {
            // Most entries wait 2000 ms for a reply, and the last five, Mode through SysMode, wait
            // 500 ms. Each command type appears only once, so the driver's first-match lookup
            // finds a single entry.
            return new List<EdpCommandInfo>
            {
                new EdpCommandInfo
                {
                    // The driver sends this text alone for a get or followed by '=' and the value
                    // for a set, so a get for Zero sends "SC1.ZERO" with CRLF.
                    CommandString = "SC1.ZERO",
                    CommandType = CommandType.Zero,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "ZEROCHANGE",
                    CommandType = CommandType.ZeroChange,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.TARE",
                    CommandType = CommandType.Tare,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.CLRTARE",
                    CommandType = CommandType.ClearTare,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.GROSSNET",
                    CommandType = CommandType.WeighMode,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "IMCLEAR",
                    CommandType = CommandType.InMotionClear,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DIA.CLEAR",
                    CommandType = CommandType.DiagnosticStatusClear,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.CAPACITY",
                    CommandType = CommandType.CapacityCountBy,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "EX",
                    CommandType = CommandType.StopStreaming,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "ANGLEZERO",
                    CommandType = CommandType.AngleZero,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.CAL0",
                    CommandType = CommandType.CalibrateZero,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.CAL1",
                    CommandType = CommandType.CalibrateForkOne,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.CAL2",
                    CommandType = CommandType.CalibrateForkTwo,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.NORM",
                    CommandType = CommandType.Normalize,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SERIAL_NUMBER",
                    CommandType = CommandType.SerialNumber,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WVAL",
                    CommandType = CommandType.SpanWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "LC1.TRIM",
                    CommandType = CommandType.Lc1Trim,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "LC2.TRIM",
                    CommandType = CommandType.Lc2Trim,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.REZERO",
                    CommandType = CommandType.ReZero,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "CAL0F",
                    CommandType = CommandType.CalibratePitchForwardNoWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "CAL0B",
                    CommandType = CommandType.CalibratePitchBackwardNoWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "WGTREF",
                    CommandType = CommandType.CalibrateWeightZeroAngle,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "WREFPOS",
                    CommandType = CommandType.CalibratePitchForwardWithWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "WREFNEG",
                    CommandType = CommandType.CalibratePitchBackwardWithWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "LC1.RMV",
                    CommandType = CommandType.Lc1RawVoltage,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "LC2.RMV",
                    CommandType = CommandType.Lc2RawVoltage,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DIA.CELLCONNECT",
                    CommandType = CommandType.CellConnectionStatus,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DIA.OVERLOAD",
                    CommandType = CommandType.OverloadStatus,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DIA.UNDERLOAD",
                    CommandType = CommandType.UnderloadStatus,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "VOLTSPS",
                    CommandType = CommandType.PowerSupplyVoltage,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "VOLTSEXC",
                    CommandType = CommandType.ExcitationVoltage,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DIA.PS",
                    CommandType = CommandType.PowerSupplyStatus,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DIA.PSEXC",
                    CommandType = CommandType.ExcitationStatus,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DIA.SDALL",
                    CommandType = CommandType.CellNoise,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.PTS",
                    CommandType = CommandType.LinearPoints,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.V1",
                    CommandType = CommandType.LinearOneWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.W1",
                    CommandType = CommandType.LinearOneCounts,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.C1",
                    CommandType = CommandType.LinearOneCalibrate,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.V2",
                    CommandType = CommandType.LinearTwoWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.W2",
                    CommandType = CommandType.LinearTwoCounts,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.C2",
                    CommandType = CommandType.LinearTwoCalibrate,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.V3",
                    CommandType = CommandType.LinearThreeWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.W3",
                    CommandType = CommandType.LinearThreeCounts,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.C3",
                    CommandType = CommandType.LinearThreeCalibrate,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.V4",
                    CommandType = CommandType.LinearFourWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.W4",
                    CommandType = CommandType.LinearFourCounts,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.C4",
                    CommandType = CommandType.LinearFourCalibrate,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.V5",
                    CommandType = CommandType.LinearFiveWeight,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.W5",
                    CommandType = CommandType.LinearFiveCounts,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.C5",
                    CommandType = CommandType.LinearFiveCalibrate,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "VERSION",
                    CommandType = CommandType.FirmwareVersion,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.TRIMDONE",
                    CommandType = CommandType.TrimDone,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.PITCHERRDONE",
                    CommandType = CommandType.PitchErrorDone,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.WLIN.CLEAR",
                    CommandType = CommandType.ClearLinearPoints,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.PRI.UNITS",
                    CommandType = CommandType.PrimaryUnits,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.ZRANGE",
                    CommandType = CommandType.ZeroRange,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "IMCWTHSD",
                    CommandType = CommandType.FinalWeightThreshold,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "ERRTOL",
                    CommandType = CommandType.ErrorToleranceRange,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "RESETCONFIGURATION",
                    CommandType = CommandType.ResetConfiguration,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DUMPALL",
                    CommandType = CommandType.DumpAll,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DUMPALLPM",
                    CommandType = CommandType.DumpPredictiveMaintenance,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "FORKMODE",
                    CommandType = CommandType.ForkliftMode,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "PASSCALC",
                    CommandType = CommandType.PassCalc,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "DUMP.CAL",
                    CommandType = CommandType.DumpCalibration,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "KPRINT",
                    CommandType = CommandType.KPrint,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "S",
                    CommandType = CommandType.StreamFrame,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "SC1.UID",
                    CommandType = CommandType.Uid,
                    ResponseTimeout = TimeSpan.FromMilliseconds(2000)
                },
                new EdpCommandInfo
                {
                    CommandString = "MODE",
                    CommandType = CommandType.Mode,
                    ResponseTimeout = TimeSpan.FromMilliseconds(500)
                },
                new EdpCommandInfo
                {
                    CommandString = "MODES",
                    CommandType = CommandType.Modes,
                    ResponseTimeout = TimeSpan.FromMilliseconds(500)
                },
                new EdpCommandInfo
                {
                    CommandString = "ISLOCKED",
                    CommandType = CommandType.IsLocked,
                    ResponseTimeout = TimeSpan.FromMilliseconds(500)
                },
                new EdpCommandInfo
                {
                    CommandString = "WHOAMI",
                    CommandType = CommandType.WhoAmI,
                    ResponseTimeout = TimeSpan.FromMilliseconds(500)
                },
                new EdpCommandInfo
                {
                    CommandString = "SYSMODE",
                    CommandType = CommandType.SysMode,
                    ResponseTimeout = TimeSpan.FromMilliseconds(500)
                }
            };
        }
    }
}
