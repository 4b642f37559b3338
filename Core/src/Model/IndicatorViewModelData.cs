/*
 * Turns a scale snapshot into display-ready strings and flags for an indicator view. A constructor
 * passes the snapshot to UpdateData, which fills the weight text and heading, units, diagnostic
 * text, status flags, pitch, roll, serial number and certificate line. The forklift mode is not
 * read from the snapshot. It lives in a private field, and assigning the ForkliftMode property
 * refreshes the button visibility, the mode display string and the static/in-motion flags
 * together. Several flags are forced false when ScaleErrorStatus is Invalid, and the mode and
 * capture-mode switches throw ArgumentOutOfRangeException for values they do not handle.
 */
using Core.Common;
using Core.Enums;
using Core.Model;
using Core.Parsers.TokenHandlers;
using System;

namespace Core.Model
{
   public class IndicatorViewModelData : IIndicatorViewModelData
   {
        #region Constructors

        /// <summary>
        /// Builds its state from a newly constructed ClsmSnapshot, so the properties are filled
        /// even without device data.
        /// </summary>
        public IndicatorViewModelData()
        {
            UpdateData(new ClsmSnapshot());
        }

        /// <summary>
        /// Copies the snapshot's values into properties once. Later changes to the snapshot are not
        /// tracked, because UpdateData runs only from the constructors.
        /// </summary>
        public IndicatorViewModelData(IClsmSnapshot commandSnapshot)
        {
            UpdateData(commandSnapshot);
        }

        #endregion

        #region Properties

        public string WeightDisplayString { get; set; }
        public bool IsPrintable { get; set; }
        public bool IsStaticForkliftMode { get; set; }
        public bool IsInMotionForkliftMode { get; set; }
        public string ForkliftModeDisplayString { get; set; }
        public string CapacityCountBy { get; set; }
        /// <summary>
        /// Stores the mode, then refreshes three dependent groups in turn. An unhandled enum value
        /// makes UpdateButtonState, the first of them, throw after the field has already been
        /// written.
        /// </summary>
        public ForkliftMode ForkliftMode { get { return m_forkliftMode; }
            set { m_forkliftMode = value;
                                                UpdateButtonState(value);
                                                UpdateForkliftModeDisplayString(value);
                                                UpdateForkliftModeState(value);
                                           }
                                      }
        public bool IsZeroButtonVisible { get; set; }
        public bool IsPrintButtonVisible { get; set; }
        public bool IsInMotionClearButtonVisible { get; set; }
        public string NtepCertificate { get; set; }
        public string WeightDisplayHeading { get; set; }
        public string Units { get; set; }
        public bool EnableUnits { get; set; }
        public string PitchDisplayString { get; set; }
        public string RollDisplayString { get; set; }
        public string ScaleSerialNumber { get; set; }
        public bool IsAngleCondition { get; set; }
        public bool IsCenterOfZero { get; set; }
        public bool IsGrossWeighMode { get; set; }
        public bool IsNetWeighMode { get; set; }
        public string DiagnosticStatusAbbreviation { get; set; }
        public string DiagnosticStatusDescription { get; set; }
        public bool IsStableWeight { get; set; }
        public bool EnableDiagnosticClearButton { get; set; }
        public DeviceType DeviceType { get; set; }
        public IsLocked IsLocked { get; set; }
        #endregion

        #region Fields

        private const string LIVE_WEIGHT_DISPLAY_HEADING = "LIVE WEIGHT";
        private const string IN_MOTION_WEIGHT_DISPLAY_HEADING = "FINAL WEIGHT";
        private const string LIVE_WEIGHT_INVALID_STRING = "Invalid";
        private const string NTEP_CERT_PREPEND = "NTEP CC: ";
        private const string FORKLIFT_MODE_DISPLAY_STRING_PREPEND = "Mode: ";
        /// <summary>
        /// Both full mode strings begin with the same text as FORKLIFT_MODE_DISPLAY_STRING_PREPEND;
        /// the Unparsable mode and UpdateData show that prefix alone.
        /// </summary>
        private const string IN_MOTION_FORKLIFT_MODE_DISPLAY_STRING = "Mode: IN-MOTION";
        private const string STATIC_FORKLIFT_MODE_DISPLAY_STRING = "Mode: STATIC";
        /// <summary>
        /// Backing field for ForkliftMode. Until the property is assigned it holds the enum's
        /// default value, which UpdateData passes to UpdateButtonState.
        /// </summary>
        private ForkliftMode m_forkliftMode;

        #endregion

        #region Methods

        private static string GetDiagnosticStatusAbbreviation(IDiagnosticStatus commandSnapshot)
        {
            return EnumAbbreviationAttribute.FromMember(commandSnapshot.DiagnosticStatus);
        }

        private static string GetDiagnosticStatusDescription(IDiagnosticStatus commandSnapshot)
        {
            return EnumDescriptionAttribute.FromMember(commandSnapshot.DiagnosticStatus);
        }

        /// <summary>
        /// Ntep and Unparsable both yield the validated text, and every other status yields the
        /// invalidated text, each after the "NTEP CC: " prefix. For example, NtepStatus.Unparsable
        /// gives NTEP_CERT_PREPEND followed by Constants.NTEP_CERT_VALIDATED.
        /// </summary>
        private static string GetNtepCertificate(NtepStatus ntepStatus)
        {
            return ntepStatus.Equals(NtepStatus.Ntep) || ntepStatus.Equals(NtepStatus.Unparsable)
                                                    ? NTEP_CERT_PREPEND + Constants.NTEP_CERT_VALIDATED
                                                    : NTEP_CERT_PREPEND + Constants.NTEP_CERT_INVALIDATED;
        }

        private static string GetUnitsAbbreviations(Units units)
        {
            return EnumAbbreviationAttribute.FromMember(units);
        }

        /// <summary>
        /// The center-of-zero, gross and net checks share one rule: the snapshot must report the
        /// matching state and a ScaleErrorStatus other than Invalid. An Invalid scale therefore
        /// clears all three flags.
        /// </summary>
        private static bool IsCenterOfZeroCondition(IClsmSnapshot commandSnapshot)
        {
            return (CenterOfZero.CenterOfZero == commandSnapshot.CenterOfZero && !(ScaleErrorStatus.Invalid == commandSnapshot.ScaleErrorStatus));
        }

        private static bool IsGrossWeighModeCondition(IClsmSnapshot commandSnapshot)
        {
            return (WeighMode.Gross == commandSnapshot.WeighMode && !(ScaleErrorStatus.Invalid == commandSnapshot.ScaleErrorStatus));
        }

        private static bool IsInDiagnosticStatusCondition(IDiagnosticStatus commandSnapshot)
        {
            // Both tests are needed. The status must differ from NoError and its numeric value
            // must be non-zero, so an enum member whose value is 0 never enables the diagnostic
            // clear button.
            return DiagnosticStatus.NoError != commandSnapshot.DiagnosticStatus && 0 != (int)commandSnapshot.DiagnosticStatus;
        }

        private static bool IsNetWeighModeCondition(IClsmSnapshot commandSnapshot)
        {
            return (WeighMode.Net == commandSnapshot.WeighMode && !(ScaleErrorStatus.Invalid == commandSnapshot.ScaleErrorStatus));
        }

        private static bool IsScaleInAngleCondition(IScaleErrorStatus commandSnapshot)
        {
            return ScaleErrorStatus.AngleCondition == commandSnapshot.ScaleErrorStatus;
        }

        /// <summary>
        /// Stable only when three conditions hold together: no scale error, no motion, and a live
        /// or acquired capture. An in-motion or unparsable capture is never stable, even when the
        /// scale is still.
        /// </summary>
        private static bool IsStableWeightState(IClsmSnapshot commandSnapshot)
        {
            return (ScaleErrorStatus.NoError == commandSnapshot.ScaleErrorStatus)
                && (MotionStatus.NotInMotion == commandSnapshot.MotionStatus)
                && (CaptureMode.LiveWeight == commandSnapshot.CaptureMode || CaptureMode.AcquiredWeight == commandSnapshot.CaptureMode);
        }

        /// <summary>
        /// Drives EnableUnits: false for Invalid and for any status whose numeric value is 0.
        /// </summary>
        private static bool IsValidScaleErrorStatus(IScaleErrorStatus commandSnapshot)
        {
            return ScaleErrorStatus.Invalid != commandSnapshot.ScaleErrorStatus && 0 != (int)commandSnapshot.ScaleErrorStatus;
        }

        /// <summary>
        /// The Invalid check runs before the capture-mode switch. An invalid scale therefore shows
        /// "Invalid" under the live heading whatever the capture mode is, and never reaches the
        /// switch's throwing default.
        /// </summary>
        private void ProcessWeightDisplay(IClsmSnapshot commandSnapshot)
        {
            if (commandSnapshot.ScaleErrorStatus == ScaleErrorStatus.Invalid)
            {
                UpdateWeightDisplayToInvalidState();
                return;
            }

            UpdateWeightDisplayWhenNotInvalidScaleStatusError(commandSnapshot);
        }

        /// <summary>
        /// Zero and print buttons are visible in all three handled modes. Only the in-motion clear
        /// button depends on the mode, and it is shown for InMotion alone.
        /// </summary>
        private void UpdateButtonState(ForkliftMode forkliftMode)
        {
            switch (forkliftMode)
            {
                case ForkliftMode.InMotion:
                    IsZeroButtonVisible = true;
                    IsPrintButtonVisible = true;
                    IsInMotionClearButtonVisible = true;
                    break;
                case ForkliftMode.Static:
                    IsZeroButtonVisible = true;
                    IsPrintButtonVisible = true;
                    IsInMotionClearButtonVisible = false;
                    break;
                case ForkliftMode.Unparsable:
                    IsZeroButtonVisible = true;
                    IsPrintButtonVisible = true;
                    IsInMotionClearButtonVisible = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("forkliftMode", forkliftMode, null);
            }
        }

        /// <summary>
        /// The weight display is handled first and may throw on an unhandled capture mode before
        /// any other property is set. Each remaining property derives from the snapshot
        /// independently, except the forklift mode, which is not read from it.
        /// </summary>
        private void UpdateData(IClsmSnapshot commandSnapshot)
        {
            ProcessWeightDisplay(commandSnapshot);
            Units = GetUnitsAbbreviations(commandSnapshot.Units);
            EnableUnits = IsValidScaleErrorStatus(commandSnapshot);
            DiagnosticStatusAbbreviation = GetDiagnosticStatusAbbreviation(commandSnapshot);
            DiagnosticStatusDescription = GetDiagnosticStatusDescription(commandSnapshot);
            EnableDiagnosticClearButton = IsInDiagnosticStatusCondition(commandSnapshot);
            IsAngleCondition = IsScaleInAngleCondition(commandSnapshot);
            IsCenterOfZero = IsCenterOfZeroCondition(commandSnapshot);
            IsStableWeight = IsStableWeightState(commandSnapshot);
            IsGrossWeighMode = IsGrossWeighModeCondition(commandSnapshot);
            IsNetWeighMode = IsNetWeighModeCondition(commandSnapshot);
            PitchDisplayString = commandSnapshot.PitchDisplayString;
            RollDisplayString = commandSnapshot.RollDisplayString;
            ScaleSerialNumber = commandSnapshot.ScaleSerialNumber;
            NtepCertificate = GetNtepCertificate(commandSnapshot.NtepStatus);
            // Always cleared here; nothing in this class fills it from the snapshot.
            CapacityCountBy = "";
            // Reset to the bare prefix without changing IsStaticForkliftMode or
            // IsInMotionForkliftMode. The text and the flags agree again only after ForkliftMode
            // is assigned.
            ForkliftModeDisplayString = FORKLIFT_MODE_DISPLAY_STRING_PREPEND;
            IsPrintable = commandSnapshot.IsPrintable();
            // Uses the stored mode, not the snapshot. In a constructor that is still the enum's
            // default value, and the switch throws unless it equals InMotion, Static or
            // Unparsable.
            UpdateButtonState(ForkliftMode);
        }

        private void UpdateForkliftModeDisplayString(ForkliftMode forkliftMode)
        {
            switch (forkliftMode)
            {
                case ForkliftMode.InMotion:
                    ForkliftModeDisplayString = IN_MOTION_FORKLIFT_MODE_DISPLAY_STRING;
                    break;
                case ForkliftMode.Static:
                    ForkliftModeDisplayString = STATIC_FORKLIFT_MODE_DISPLAY_STRING;
                    break;
                case ForkliftMode.Unparsable:
                    ForkliftModeDisplayString = FORKLIFT_MODE_DISPLAY_STRING_PREPEND;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("forkliftMode", forkliftMode, null);
            }
        }

        /// <summary>
        /// Unparsable clears both flags; the two flags are never both true.
        /// </summary>
        private void UpdateForkliftModeState(ForkliftMode forkliftMode)
        {
            switch (forkliftMode)
            {
                case ForkliftMode.InMotion:
                    IsInMotionForkliftMode = true;
                    IsStaticForkliftMode = false;
                    break;
                case ForkliftMode.Static:
                    IsStaticForkliftMode = true;
                    IsInMotionForkliftMode = false;
                    break;
                case ForkliftMode.Unparsable:
                    IsStaticForkliftMode = false;
                    IsInMotionForkliftMode = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("forkliftMode", forkliftMode, null);
            }
        }

        private void UpdateWeightDisplay(string displayString, string displayHeading)
        {
            WeightDisplayString = displayString;
            WeightDisplayHeading = displayHeading;
        }

        private void UpdateWeightDisplayToInvalidState()
        {
            WeightDisplayString = LIVE_WEIGHT_INVALID_STRING;
            WeightDisplayHeading = LIVE_WEIGHT_DISPLAY_HEADING;
        }

        /// <summary>
        /// AcquiredWeight shows the live weight string under the live heading, the same as
        /// LiveWeight. Only InMotionWeight uses the in-motion string and the "FINAL WEIGHT"
        /// heading.
        /// </summary>
        private void UpdateWeightDisplayWhenNotInvalidScaleStatusError(IClsmSnapshot commandSnapshot)
        {
            switch (commandSnapshot.CaptureMode)
            {
                case CaptureMode.Unparsable:
                    UpdateWeightDisplayToInvalidState();
                    break;
                case CaptureMode.InMotionWeight:
                    UpdateWeightDisplay(commandSnapshot.InMotionWeightString, IN_MOTION_WEIGHT_DISPLAY_HEADING);
                    break;
                case CaptureMode.LiveWeight:
                    UpdateWeightDisplay(commandSnapshot.LiveWeightString, LIVE_WEIGHT_DISPLAY_HEADING);
                    break;
                case CaptureMode.AcquiredWeight:
                    UpdateWeightDisplay(commandSnapshot.LiveWeightString, LIVE_WEIGHT_DISPLAY_HEADING);
                    break;
                default:
                    // Any capture mode outside the four handled members ends UpdateData here,
                    // leaving the later properties unset.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
