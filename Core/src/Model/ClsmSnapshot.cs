/*
 * Holds one parsed scale reading: weights with their display strings, pitch and roll angles,
 * status enums, serial number, checksum and command response. It implements many small field
 * interfaces so that each token handler can set only the field it parses. The constructor fills
 * nullable readings with null and their display strings with the "Invalid" text. IsValid starts
 * false, so a fresh snapshot is not printable until something sets it. IsPrintable combines
 * IsValid, CaptureMode, MotionStatus and ScaleErrorStatus, and CompareTo only reports whether two
 * snapshots match on a fixed set of fields.
 */
using System;
using Core.Enums;
using Core.Parsers.TokenHandlers;

namespace Core.Model
{
    public class ClsmSnapshot : IComparable, IClsmSnapshot, ICommandBase, ICenterOfZero, ICrc16Checksum, IDiagnosticStatus, IInMotionWeight,
        ILiveWeight, IWeightConditions, IMotionStatus, IPitch, IRoll, IScaleErrorStatus, ISerialNumber, IUnits,
        IWeighMode, ICaptureMode, INtepStatus,IForkliftModeToken, IGrossWeight
    {
        /// <summary>
        /// Fixed texts returned by the Get...String methods below; the "Invalid" texts also serve
        /// as the constructor's initial display strings.
        /// </summary>
        private const string GYRO_MOTION_LIVE_WEIGHT_STRING = "~~~~~~~";
        private const string INVALID_ANGLE_STRING = "Invalid";
        private const string INVALID_IN_MOTION_WEIGHT_STRING = "Invalid";
        private const string INVALID_LIVE_WEIGHT_STRING = "Invalid";
        /// <summary>
        /// Ten characters long; the trailing spaces are part of the value.
        /// </summary>
        private const string NO_WEIGHT_CONDITION_IN_MOTION_STRING = "NO WGHT   ";
        private const string OVERLOAD_LIVE_WEIGHT_STRING = "^^^^^^^";
        private const string UNDERLOAD_LIVE_WEIGHT_STRING = "_______";
        private const string UNSTABLE_LIVE_WEIGHT_STRING = ".......";


        /// <summary>
        /// Display strings start as "Invalid" and nullable readings start as null, so a field that
        /// no handler touches still reads as invalid rather than blank. Enum properties not listed
        /// here keep their zero default values, and IsValid stays false.
        /// </summary>
        public ClsmSnapshot()
        {
            ScaleId = 0;
            ScaleNumber = 0;
            ScaleName = string.Empty;
            //Weights
            LiveWeight = null;
            LiveWeightString = INVALID_LIVE_WEIGHT_STRING;
            InMotionWeight = null;
            InMotionWeightString = INVALID_IN_MOTION_WEIGHT_STRING;
            //Read Pitch
            PitchAngle = null;
            PitchDisplayString = INVALID_ANGLE_STRING;
            //Read Roll
            RollAngle = null;
            RollDisplayString = INVALID_ANGLE_STRING;
            ScaleSerialNumber = string.Empty;
            //Read Crc16Checksum
            Crc16Checksum = string.Empty;
            CommandResponse = string.Empty;
            // With LiveWeight as the default, IsPrintable applies the still-and-no-error rule
            // unless a handler sets another capture mode.
            CaptureMode = CaptureMode.LiveWeight;
        }

        public CaptureMode CaptureMode { get; set; }

        public CenterOfZero CenterOfZero { get; set; }

        public string Crc16Checksum { get; set; }
        public DiagnosticStatus DiagnosticStatus { get; set; }

        public string GetNoWeightConditionString()
        {
            return NO_WEIGHT_CONDITION_IN_MOTION_STRING;
        }

        public double? InMotionWeight { get; set; }
        public string InMotionWeightString { get; set; }

        public string GetGyroMotionWeightString()
        {
            return GYRO_MOTION_LIVE_WEIGHT_STRING;
        }

        public string GetOverloadWeightString()
        {
            return OVERLOAD_LIVE_WEIGHT_STRING;
        }

        public string GetUnderloadWeightString()
        {
            return UNDERLOAD_LIVE_WEIGHT_STRING;
        }

        public string GetUnstableWeightString()
        {
            return UNSTABLE_LIVE_WEIGHT_STRING;
        }

        public double? GrossWeight { get; set; }
        public string GrossWeightString { get; set; }

        /// <summary>
        /// Example: with IsValid true, CaptureMode LiveWeight, MotionStatus NotInMotion and
        /// ScaleErrorStatus NoError, this returns true; the same frame with any other error status
        /// returns false.
        /// </summary>
        public bool IsPrintable()
        {
            if (IsValid == false)
            {
                return false;
            }

            switch (CaptureMode)
            {
                case CaptureMode.LiveWeight:
                    return MotionStatus == MotionStatus.NotInMotion &&
                           ScaleErrorStatus == ScaleErrorStatus.NoError;

                // In-motion captures ignore MotionStatus and accept every error status except
                // Invalid and InitialZero, so a frame carrying some other error can still print.
                case CaptureMode.InMotionWeight:
                    return ScaleErrorStatus != (ScaleErrorStatus.Invalid)
                           && ScaleErrorStatus != (ScaleErrorStatus.InitialZero);

                // Any other capture mode is never printable.
                default:
                    return false;
            }
        }


        public double? LiveWeight { get; set; }
        public string LiveWeightString { get; set; }
        public MotionStatus MotionStatus { get; set; }

        public double? PitchAngle { get; set; }
        public string PitchDisplayString { get; set; }

        public double? RollAngle { get; set; }
        public string RollDisplayString { get; set; }
        public ScaleErrorStatus ScaleErrorStatus { get; set; }
        public string ScaleSerialNumber { get; set; }
        public string CommandResponse { get; set; }
        public CommandType Command { get; set; }


        public int ScaleId { get; set; }
        public Units Units { get; set; }
        public WeighMode WeighMode { get; set; }
        public bool IsValid { get; set; }

        public NtepStatus NtepStatus { get; set; }
        public DateTime DateTime { get; set; }
        public ForkliftModeToken ForkliftModeToken { get; set; }
        /// <summary>
        /// Works as an equality test, not an ordering. It returns 0 only when every field checked
        /// below matches, and -1 otherwise, including for a null or non-ClsmSnapshot argument; it
        /// never returns a positive value. CaptureMode, Crc16Checksum, GrossWeight,
        /// GrossWeightString, Command, NtepStatus, DateTime, ForkliftModeToken and IsValid are not
        /// compared, so snapshots that differ only in those count as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            var clsmSnapshot = obj as ClsmSnapshot;
            if (clsmSnapshot == null)
            {
                return -1;
            }

            // Nullable readings are compared with Equals, so two nulls match and null never
            // matches a value; strings are compared with the ordinal != operator.
            if (ScaleId != clsmSnapshot.ScaleId
                || ScaleName != clsmSnapshot.ScaleName
                || ScaleNumber != clsmSnapshot.ScaleNumber
                || !LiveWeight.Equals(clsmSnapshot.LiveWeight)
                || LiveWeightString != clsmSnapshot.LiveWeightString
                || !InMotionWeight.Equals(clsmSnapshot.InMotionWeight)
                || InMotionWeightString != clsmSnapshot.InMotionWeightString
                || Units != clsmSnapshot.Units
                || WeighMode != clsmSnapshot.WeighMode
                || ScaleErrorStatus != clsmSnapshot.ScaleErrorStatus
                || CenterOfZero != clsmSnapshot.CenterOfZero
                || DiagnosticStatus != clsmSnapshot.DiagnosticStatus
                || MotionStatus != clsmSnapshot.MotionStatus
                || !PitchAngle.Equals(clsmSnapshot.PitchAngle)
                || PitchDisplayString != clsmSnapshot.PitchDisplayString
                || !RollAngle.Equals(clsmSnapshot.RollAngle)
                || RollDisplayString != clsmSnapshot.RollDisplayString
                || ScaleSerialNumber != clsmSnapshot.ScaleSerialNumber
                || CommandResponse != clsmSnapshot.CommandResponse)
            {
                return -1;
            }
            return 0;
        }

        public string ScaleName { get; set; }
        public int ScaleNumber { get; set; }
    }
}
