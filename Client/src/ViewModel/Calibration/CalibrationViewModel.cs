/*
 * Drives a calibration screen by forwarding the user's step commands to an ICalibrationEngine and
 * mirroring live ClsmSnapshot readings into bindable properties. A RequestCalibrationViewMessage
 * from the TinyMessenger hub starts the session: the engine enters its selection step, the view is
 * filled from the engine, and only then does the action repeater begin calling ProcessSnapshot.
 * Each repeated run takes the next snapshot from the observer, classifies the pitch and roll
 * angles through the engine, and swaps the matching images into application resources on the UI
 * dispatcher. Every command calls the engine first and then re-reads the engine's state, so the
 * engine remains the source of truth.
 */
using Client.Model.Calibration;
using Client.Model.Messages;
using Client.Services.Calibration;
using Core.Common;
using Core.Enums;
using Core.Model;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using log4net;
using System;
using System.Globalization;
using System.Windows;
using TinyMessenger;

namespace Client.ViewModel.Calibration
{
    /// <summary>
    ///     Provides a means to handle commands for view that interacts with calibration views.
    /// </summary>
    public class CalibrationViewModel : ViewModelBase, ICalibrationViewModel
    {
        /// <summary>
        /// Application resource keys whose values are replaced with the image for the current pitch
        /// or roll status.
        /// </summary>
        private const string CURRENT_PITCH_IMAGE = "CurrentPitchAngle";
        private const string CURRENT_ROLL_IMAGE = "CurrentRollAngle";
        /// <summary>
        /// Passed to the snapshot observer's Initialize when the view model is constructed.
        /// </summary>
        private const int SNAPSHOT_OBSERVER_CAPACITY = 1;

        /// <summary>
        /// Owns the calibration step state. Every command mutates it first and then reads values
        /// back from it.
        /// </summary>
        private readonly ICalibrationEngine m_calibrationEngine;
        private readonly ILog m_logger;
        private readonly IPitchAngleImages m_pitchAngleImages;
        /// <summary>
        /// Repeats ProcessSnapshot. It is initialized in the constructor but started only by
        /// Initialize, after a request message arrives.
        /// </summary>
        private readonly IActionRepeater m_processSnapshotAction;
        private readonly IRollAngleImages m_rollAngleImages;
        private readonly Core.Common.IObserver<ClsmSnapshot> m_snapshotObserver;
        /// <summary>
        /// Commands are created lazily on first access and reused after that.
        /// </summary>
        private RelayCommand m_finishCommand;
        private RelayCommand m_linearPointSelectionCommand;
        private RelayCommand m_nextCommand;
        private RelayCommand m_previousCommand;
        private TinyMessageSubscriptionToken m_requestCalibrationViewMessageSubscriptionToken;
        private RelayCommand m_reZeroSelectionCommand;
        private RelayCommand m_skipCommand;
        private RelayCommand m_twoPointSelectionCommand;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CalibrationViewModel"/> class.
        /// </summary>
        /// <param name="logger">
        ///     <see cref="ILog"/> for logging. 
        /// </param>
        /// <param name="tinyMessengerHub">
        ///     Subscribe to <see cref="ITinyMessengerHub"/>. 
        /// </param>
        /// <param name="calibrationEngine">
        ///     Engine to handle logic for calibration.
        /// </param>
        /// <param name="pitchAngleImages">
        ///     <see cref="IPitchAngleImages"/> used for the retrieval of pitch <see cref="AngleStatus"/> image names.
        /// </param>
        /// <param name="rollAngleImages">
        ///     <see cref="IRollAngleImages"/> used for the retrieval of roll <see cref="AngleStatus"/> image names.
        /// </param>
        /// <param name="actionRepeater">
        ///     <see cref="IActionRepeater"/>
        /// </param>
        /// <param name="snapshotObserver">
        ///     Observer of instances of <see cref="ClsmSnapshot"/>.
        /// </param>
        public CalibrationViewModel(
            ILog logger,
            ITinyMessengerHub tinyMessengerHub,
            ICalibrationEngine calibrationEngine,
            IPitchAngleImages pitchAngleImages,
            IRollAngleImages rollAngleImages,
            IActionRepeater actionRepeater,
            Core.Common.IObserver<ClsmSnapshot> snapshotObserver)
        {
            m_logger = logger;
            m_calibrationEngine = calibrationEngine;
            m_pitchAngleImages = pitchAngleImages;
            m_rollAngleImages = rollAngleImages;

            // The repeater is configured here, but nothing polls snapshots until Initialize calls
            // Start.
            m_processSnapshotAction = InitializeActionRepeater(actionRepeater);
            m_snapshotObserver = InitializeSnapshotObserver(snapshotObserver);

            // Subscribing last ensures that all injected collaborators are assigned before a
            // request message can trigger Initialize.
            SubscribeToMessenger(tinyMessengerHub);
        }

        /// <summary>
        ///     Gets or sets <see cref="CalibrationViewModelData"/>.
        /// </summary>
        public CalibrationViewModelData CalibrationViewModelData
        {
            // Replaced wholesale by UpdateViewModelData after each engine call.
            // UpdateViewFromSnapshotData reads its IsLinearPointSelectionEnabled flag.
            get => GetValue(() => CalibrationViewModelData);
            set => SetValue(() => CalibrationViewModelData, value);
        }

        /// <summary>
        ///     Command fired on calibration finish.
        /// </summary>
        public RelayCommand FinishCommand => m_finishCommand
                                             ?? (m_finishCommand = new RelayCommand(() =>
                                             {
                                                 // Finish, like Skip, refreshes only the view model
                                                 // data and does not re-read SerialNumber or
                                                 // SpanWeight from the engine.
                                                 m_calibrationEngine.ProcessFinish();
                                                 UpdateViewModelData();
                                             }));

        /// <summary>
        ///     Indicates whether the pitch is within the valid range.
        /// </summary>
        public bool IsPitchInRange
        {
            get => GetValue(() => IsPitchInRange);
            set => SetValue(() => IsPitchInRange, value);
        }

        /// <summary>
        ///     Indicates whether the pitch is within the invalid range.
        /// </summary>
        public bool IsPitchNotInRange
        {
            get => GetValue(() => IsPitchNotInRange);
            set => SetValue(() => IsPitchNotInRange, value);
        }

        /// <summary>
        ///     Determines whether the re-zero selection step is active.
        /// </summary>
        public bool IsReZeroSelectionEnabled
        {
            get => GetValue(() => IsReZeroSelectionEnabled);
            set => SetValue(() => IsReZeroSelectionEnabled, value);
        }

        /// <summary>
        ///     Indicates whether the roll is within the valid range.
        /// </summary>
        public bool IsRollInRange
        {
            get => GetValue(() => IsRollInRange);
            set => SetValue(() => IsRollInRange, value);
        }

        /// <summary>
        ///     Indicates whether the roll is within the invalid range.
        /// </summary>
        public bool IsRollNotInRange
        {
            get => GetValue(() => IsRollNotInRange);
            set => SetValue(() => IsRollNotInRange, value);
        }

        /// <summary>
        ///     Determines whether the two-point selection step is active.
        /// </summary>
        public bool IsTwoPointSelectionEnabled
        {
            get => GetValue(() => IsTwoPointSelectionEnabled);
            set => SetValue(() => IsTwoPointSelectionEnabled, value);
        }

        /// <summary>
        ///     Determines whether the <see cref="LinearWeight"/> step is active.
        /// </summary>
        public bool IsLinearPointSelectionEnabled
        {
            // Combines the latest snapshot validity with the engine's own flag, so it is true only
            // when both are true.
            get => GetValue(() => IsLinearPointSelectionEnabled);
            set => SetValue(() => IsLinearPointSelectionEnabled, value);
        }

        /// <summary>
        ///     Command fired on linear point selection.
        /// </summary>
        public RelayCommand LinearPointSelectCommand => m_linearPointSelectionCommand
                                                      ?? (m_linearPointSelectionCommand = new RelayCommand(() =>
                                                      {
                                                          // The engine is switched to its linear-point mode
                                                          // before the view re-reads the serial number, span
                                                          // weight and step data.
                                                          m_calibrationEngine.InitializeLinearPointCalibration();
                                                          UpdateViewModel();
                                                          UpdateViewModelData();
                                                      }));

        /// <summary>
        /// Editable text form of the linear weight. It is written from the engine's data and parsed
        /// back by ConvertToNullableDouble when Next runs.
        /// </summary>
        public string LinearWeight
        {
            get => GetValue(() => LinearWeight);
            set => SetValue(() => LinearWeight, value);
        }

        /// <summary>
        ///     Command fired on next.
        /// </summary>
        public RelayCommand NextCommand => m_nextCommand
                                           ?? (m_nextCommand = new RelayCommand(() =>
                                           {
                                               // Gathers the currently bound values into a single
                                               // CalibrationData. The angles here are whatever the
                                               // last snapshot wrote, and LinearWeight is parsed
                                               // from the user's text.
                                               var calibrationData = new CalibrationData
                                               {
                                                   PitchAngle = PitchAngle,
                                                   RollAngle = RollAngle,
                                                   SpanWeight = SpanWeight,
                                                   SerialNumber = SerialNumber,
                                                   LinearWeight = ConvertToNullableDouble(LinearWeight)
                                               };

                                               // UpdateViewModel and UpdateViewModelData run after
                                               // ProcessNext so the view shows the engine's state
                                               // for the step it has just moved to.
                                               m_calibrationEngine.ProcessNext(calibrationData);
                                               UpdateViewModel();
                                               UpdateViewModelData();
                                           }));

        /// <summary>
        ///     Gets or sets the pitch angle.
        /// </summary>
        public double? PitchAngle
        {
            get => GetValue(() => PitchAngle);
            set => SetValue(() => PitchAngle, value);
        }

        /// <summary>
        ///     Gets or sets the pitch angle status.
        /// </summary>
        public AngleStatus PitchAngleStatus
        {
            get => GetValue(() => PitchAngleStatus);
            set => SetValue(() => PitchAngleStatus, value);
        }

        /// <summary>
        ///     Gets or sets the pitch angle display string.
        /// </summary>
        public string PitchAngleString
        {
            get => GetValue(() => PitchAngleString);
            set => SetValue(() => PitchAngleString, value);
        }

        /// <summary>
        ///     Command fired on previous.
        /// </summary>
        public RelayCommand PreviousCommand => m_previousCommand
                                               ?? (m_previousCommand = new RelayCommand(() =>
                                               {
                                                   // Moving back also re-reads the serial number and
                                                   // span weight, because the engine may return
                                                   // different values for the earlier step.
                                                   m_calibrationEngine.ProcessPrevious();
                                                   UpdateViewModel();
                                                   UpdateViewModelData();
                                               }));

        /// <summary>
        ///     Command fired on re-zero selection.
        /// </summary>
        public RelayCommand ReZeroSelectCommand => m_reZeroSelectionCommand
                                                   ?? (m_reZeroSelectionCommand = new RelayCommand(() =>
                                                   {
                                                       // Same pattern as the other selection commands: the
                                                       // engine mode is chosen first, then the view state
                                                       // is refreshed from it.
                                                       m_calibrationEngine.InitializeReZeroCalibration();
                                                       UpdateViewModel();
                                                       UpdateViewModelData();
                                                   }));

        /// <summary>
        ///     Gets or sets the roll angle.
        /// </summary>
        public double? RollAngle
        {
            get => GetValue(() => RollAngle);
            set => SetValue(() => RollAngle, value);
        }

        /// <summary>
        ///     Gets or sets the roll angle status.
        /// </summary>
        public AngleStatus RollAngleStatus
        {
            get => GetValue(() => RollAngleStatus);
            set => SetValue(() => RollAngleStatus, value);
        }

        /// <summary>
        ///     Gets or sets the roll angle display string.
        /// </summary>
        public string RollAngleString
        {
            get => GetValue(() => RollAngleString);
            set => SetValue(() => RollAngleString, value);
        }

        /// <summary>
        ///     Gets or sets the serial number.
        /// </summary>
        public int? SerialNumber
        {
            get => GetValue(() => SerialNumber);
            set => SetValue(() => SerialNumber, value);
        }

        /// <summary>
        ///     Command fired on step skip.
        /// </summary>
        public RelayCommand SkipCommand => m_skipCommand
                                           ?? (m_skipCommand = new RelayCommand(() =>
                                           {
                                               // Skip advances the engine but reloads only the step
                                               // data, leaving the serial number and span weight as
                                               // they were.
                                               m_calibrationEngine.ProcessSkip();
                                               UpdateViewModelData();
                                           }));

        /// <summary>
        ///     Gets or sets the span weight.
        /// </summary>
        public double? SpanWeight
        {
            get => GetValue(() => SpanWeight);
            set => SetValue(() => SpanWeight, value);
        }

        /// <summary>
        ///     Command fired on two-point selection.
        /// </summary>
        public RelayCommand TwoPointSelectCommand => m_twoPointSelectionCommand
                                                     ?? (m_twoPointSelectionCommand = new RelayCommand(() =>
                                                     {
                                                         m_calibrationEngine.InitializeTwoPointCalibration();
                                                         UpdateViewModel();
                                                         UpdateViewModelData();
                                                     }));

        /// <summary>
        ///     Processes instances of <see cref="ClsmSnapshot"/>
        /// </summary>
        public void ProcessSnapshot()
        {
            // Called repeatedly by m_processSnapshotAction. If the observer fails, a default
            // snapshot is used, so the view still refreshes.
            var snapshot = GetSnapshot();
            UpdateViewFromSnapshotData(snapshot);
        }

        /// <summary>
        ///     Disposes of managed resources.
        /// </summary>
        protected override void OnDispose()
        {
            // Unsubscribing first stops any further request message from calling Initialize and
            // restarting the repeater while resources are released.
            m_requestCalibrationViewMessageSubscriptionToken?.Dispose();
            m_snapshotObserver?.Dispose();
            m_processSnapshotAction?.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// Parses using the current culture and NumberStyles.Float. For example, under en-US,
        /// "12.5" gives 12.5 and " -3e2 " gives -300. Because thousands separators are not allowed,
        /// "1,000" gives null, as does "abc" or a null string.
        /// </summary>
        private static double? ConvertToNullableDouble(string value)
        {
            if (value == null)
            {
                return null;
            }

            var valid = double.TryParse(value, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out var result);
            return valid ? result : (double?) null;
        }

        private ClsmSnapshot GetSnapshot()
        {
            try
            {
                // The observer was initialized with SNAPSHOT_OBSERVER_CAPACITY. Whatever TakeNext
                // returns is applied directly to the view.
                return m_snapshotObserver.TakeNext();
            }
            catch (Exception exception)
            {
                // Exceptions are logged and replaced with a freshly constructed snapshot so they
                // do not escape the repeated action.
                m_logger.Error(exception);
                return new ClsmSnapshot();
            }
        }

        private void HandleRequestCalibrationViewMessage(RequestCalibrationViewMessage message)
        {
            Initialize();
        }

        /// <summary>
        /// The order matters: the engine must enter its selection step before its data is read, and
        /// CalibrationViewModelData must be assigned before the repeater starts, because each
        /// snapshot run reads it.
        /// </summary>
        private void Initialize()
        {
            InitializeCalibrationEngine();
            UpdateViewModel();
            UpdateViewModelData();

            m_processSnapshotAction.Start();
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // ProcessSnapshot becomes the repeated action, with 60 passed as the repeater's second
            // argument.
            actionRepeater.Initialize(ProcessSnapshot, 60);
            return actionRepeater;
        }

        private void InitializeCalibrationEngine()
        {
            m_calibrationEngine.InitializeCalibrationSelectionStep();
        }

        private static Core.Common.IObserver<ClsmSnapshot> InitializeSnapshotObserver(Core.Common.IObserver<ClsmSnapshot> observer)
        {
            observer.Initialize(SNAPSHOT_OBSERVER_CAPACITY);
            return observer;
        }

        /// <summary>
        /// Only the three Maintain statuses count as in range. Every Increase and Reduce status,
        /// Invalid, and any other value count as out of range.
        /// </summary>
        private static bool IsAngleInRange(AngleStatus angleStatus)
        {
            return angleStatus == AngleStatus.ZeroMaintain ||
                   angleStatus == AngleStatus.PostiveMaintain ||
                   angleStatus == AngleStatus.NegativeMaintain;
        }

        private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
        {
            m_requestCalibrationViewMessageSubscriptionToken = messengerHub.Subscribe<RequestCalibrationViewMessage>(HandleRequestCalibrationViewMessage);
        }

        private static void UpdateDynamicResource(string currentImage, string newImage)
        {
            // Resource updates are marshalled synchronously onto the UI dispatcher, because the
            // repeated action calls this method. If no UI dispatcher has been set, nothing
            // happens.
            DispatcherHelper.UIDispatcher?.Invoke(() =>
            {
                if (Application.Current != null)
                {
                    // FindResource throws if newImage is not a resource key. The looked-up value
                    // is then stored under currentImage, so any DynamicResource reference to that
                    // key picks up the new image.
                    var defaultImageName = Application.Current.FindResource(newImage);
                    Application.Current.Resources[currentImage] = defaultImageName;
                }
            });
        }

        private void UpdatePitchImage(AngleStatus angleStatus)
        {
            // The images object maps the status to a resource key and falls back to its invalid
            // image key for statuses it does not list.
            var imageName = m_pitchAngleImages.GetImageName(angleStatus);
            UpdateDynamicResource(CURRENT_PITCH_IMAGE, imageName);
        }

        private void UpdateRollImage(AngleStatus angleStatus)
        {
            var imageName = m_rollAngleImages.GetImageName(angleStatus);
            UpdateDynamicResource(CURRENT_ROLL_IMAGE, imageName);
        }

        private void UpdateViewFromSnapshotData(IClsmSnapshot snapshot)
        {
            PitchAngle = snapshot.PitchAngle;
            RollAngle = snapshot.RollAngle;
            PitchAngleString = snapshot.PitchDisplayString;
            RollAngleString = snapshot.RollDisplayString;

            // Range classification is delegated to the engine, which may judge the angle against
            // the current calibration step.
            var pitchAngleStatus = m_calibrationEngine.GetPitchAngleStatus(snapshot.PitchAngle);
            var rollAngleStatus = m_calibrationEngine.GetRollAngleStatus(snapshot.RollAngle);

            // Each In and NotIn pair is always set as exact complements from the same status.
            IsPitchInRange = IsAngleInRange(pitchAngleStatus);
            IsPitchNotInRange = !IsAngleInRange(pitchAngleStatus);
            IsRollInRange = IsAngleInRange(rollAngleStatus);
            IsRollNotInRange = !IsAngleInRange(rollAngleStatus);
            UpdatePitchImage(pitchAngleStatus);
            UpdateRollImage(rollAngleStatus);

            // The selection steps can be chosen only while the latest snapshot reports IsValid. A
            // failed read that yields a default snapshot therefore affects these flags too.
            IsTwoPointSelectionEnabled = snapshot.IsValid;
            IsReZeroSelectionEnabled = snapshot.IsValid;
            IsLinearPointSelectionEnabled = snapshot.IsValid && CalibrationViewModelData.IsLinearPointSelectionEnabled;
        }

        private void UpdateViewModel()
        {
            // Re-read after any command that can change the engine's mode or step.
            SerialNumber = m_calibrationEngine.GetSerialNumber();
            SpanWeight = m_calibrationEngine.GetSpanWeight();
        }

        private void UpdateViewModelData()
        {
            var calibrationSelectionViewModelData = m_calibrationEngine.GetViewModelData();
            CalibrationViewModelData = calibrationSelectionViewModelData;

            // Exposes the engine's linear weight as text for the editable LinearWeight property.
            LinearWeight = calibrationSelectionViewModelData.LinearWeight.ToString();
        }
    }
}
