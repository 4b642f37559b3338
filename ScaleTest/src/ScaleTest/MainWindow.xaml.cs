/*
 * Runs a tabbed WPF sequence of scale checks: a home tab, four test tabs and a log viewer. On each
 * test tab a Confirm click loads a shared baseline of indicator, snapshot, diagnostic and
 * user-mode data. A later Test click reads fresh data and passes it to RunTest, which picks a
 * check method by the selected tab index. Each check builds a TestCLSHealth from the baseline and
 * the fresh data, shows its result and appends a text entry through the logger. Navigation and
 * reset methods return tabs to a confirm-first state, and the corner test keeps its progress
 * across clicks in static CLSHealthResult counters.
 */
#pragma warning disable SA1305 // FieldNamesMustNotUseHungarianNotation
namespace ScaleTest
{
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.IO;
  using System.Runtime.CompilerServices;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media.Imaging;
  using Core.Model;
  using Core.Services.Api;
  using Core.Services.Indicator;
  using ScaleTest.CLSTests;
  using ScaleTest.Logging;
  using ScaleTest.Services.Api;
  using ScaleTest.ViewModel.Diagnostic;

  public partial class MainWindow
  {
    /// <summary>
    /// Used by GetApiAddress when the apiAddress setting is null or cannot be read.
    /// </summary>
    public const string DEFAULT_BASE_ADDRESS = "http://localhost:9015";
    private const string TITLE_HOME = "Scale Test - Home";
    private const string TITLE_LOG_FILES = "Scale Test - Log Files";
    private const string TITLE_SINGLE_WEIGHT_TEST = "Scale Test - Single Weight";
    private const string TITLE_CORNER_WEIGHT_TEST = "Scale Test - Corner Weight";
    private const string TITLE_ANGLE_TEST = "Scale Test - Angle";
    private const string TITLE_SCALE_STATUS_TEST = "Scale Test - Health";
    /// <summary>
    /// Instructions shown once a Confirm click has finished loading the baseline; the single and
    /// corner weight texts are repeated inline in their Confirm handlers after an Invalid weight
    /// notice.
    /// </summary>
    private const string INSTRUCTION_SINGLE_WEIGHT = "Please add the known weight using both forks.";
    private const string INSTRUCTION_CORNER_WEIGHT = "Please add the known weight to the Back Right Fork.";
    private const string INSTRUCTION_ANGLE = "Please press Run Test to begin.";
    private const string INSTRUCTION_SCALE_STATUS = "Please remove any weights from the forks.";
    /// <summary>
    /// Initial status texts set by the reset methods: the single and corner weight tabs use the
    /// first message, and the angle and health tabs use the second.
    /// </summary>
    private const string CONFIRM_MESSAGE_1 = "Please confirm the forks are level and empty.";
    private const string CONFIRM_MESSAGE_2 = "Please confirm to continue.";
    private const string TESTING_MESSAGE = "Testing...";
    /// <summary>
    /// Tab positions compared with TestTabControl.SelectedIndex by RunTest, ShowTestAsRunning and
    /// the selection handler. The shortcut buttons and Next (which stops at LOG_FILES_INDEX) also
    /// set the index from these values, so they must match the tab order.
    /// </summary>
    private const int HOME_INDEX = 0;
    private const int SINGLE_WEIGHT_INDEX = 1;
    private const int CORNER_WEIGHT_INDEX = 2;
    private const int PITCH_ROLL_INDEX = 3;
    private const int DEVICE_HEALTH_INDEX = 4;
    private const int LOG_FILES_INDEX = 5;
    /// <summary>
    /// Fallback load cell range in mV, returned when reading the minimumLoadCellMV or
    /// maximumLoadCellMV setting throws.
    /// </summary>
    private const double MINIMUM_LOAD_CELL_MV = 0;
    private const double MAXIMUM_LOAD_CELL_MV = 7.5;

    /// <summary>
    /// Receives every test entry; LoadLogFileIntoViewer opens a separate Logger with the same name
    /// to read the data back.
    /// </summary>
    private readonly Logger m_logger = new Logger("ScaleTest");
    private readonly IDiagnosticEngine m_diagnosticEngine;
    private readonly IModeRequester m_modeRequester;
    /// <summary>
    /// Held for the window's lifetime so the named mutex stays owned while the app runs.
    /// </summary>
    private Mutex m_singleInstanceMutex;

    /// <summary>
    /// Baseline captured by LoadPreTestDataAsync on a Confirm click and reused by every later Test
    /// click until the next Confirm. These fields stay null until the first load. The formatting
    /// and check methods dereference them, so they must be loaded before a Test run; otherwise the
    /// exception ends in the Test handler's catch.
    /// </summary>
    private DiagnosticViewModelData m_preTestDiagnosticData;
    private IndicatorViewModelData m_preTestIndicatorData;
    private ClsmSnapshot m_preTestSnapshotData;
    /// <summary>
    /// Second item of the mode requester's tuple, copied into the User Mode line of both the
    /// pre-test and the additional data blocks.
    /// </summary>
    private string m_systemUserMode = string.Empty;

    /// <summary>
    /// Rebuilt by FormatAdditionalTestData at the start of each RunTest and appended to the end of
    /// that run's log entry.
    /// </summary>
    private string AdditionalTestDescription { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the pre-test description.
    /// </summary>
    public string PreTestDescription { get; set; } = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="MainWindow"/> class.
    /// </summary>
    /// <param name="diagnosticEngine">The diagnostic data handler.</param>
    /// <param name="modeRequester">The mode requester.</param>
    public MainWindow(IDiagnosticEngine diagnosticEngine, IModeRequester modeRequester)
    {
      // Creates the named controls before anything below touches them.
      this.InitializeComponent();
      // Ends the process if another instance already holds the mutex, before any API client or
      // handler is set up.
      StartSingleInstanceApplication();
      this.m_diagnosticEngine = diagnosticEngine;
      this.m_modeRequester = modeRequester;
      // Each tab change sets the title and arms the selected test through this handler.
      this.TestTabControl.SelectionChanged += this.TestTabControl_SelectionChanged;
      // The client is set up once per window, with the configured address or the default.
      ApiHelper.InitializeClient(GetApiAddress());
      // Starts with every test tab in its confirm-first state and the corner counters at zero.
      this.DisableAllTests();
    }

    /// <summary>
    /// Appends a warning line for each load cell whose baseline trim exceeds the mV that the target
    /// weight should produce. The limit is the baseline raw mV plus the target divided by lbsPerMV.
    /// For example, a baseline of 1.20 mV, a target of 500 and 250 per mV give 1.20 + 2 = 3.20 mV,
    /// so a trim of 3.50 adds "Load Cell 1 is over the maximum value of 3.20 mV". A zero lbsPerMV
    /// makes the limit infinite or NaN, and then no line is added.
    /// </summary>
    private string AddCellHealthExplanation(string resultStatusExplanation, double testTargetWeight)
    {
      double lowerLimitMv = this.m_preTestDiagnosticData.CellOneRawMilliVoltValue;
      double upperLimitMv = this.m_preTestDiagnosticData.CellTwoRawMilliVoltValue;
      double lbsPerMv = Convert.ToDouble(Properties.Settings.Default.lbsPerMV);
      double maxLc1MvOutput = lowerLimitMv + (testTargetWeight / lbsPerMv);
      double maxLc2MvOutput = upperLimitMv + (testTargetWeight / lbsPerMv);
      // Both trim values come from the baseline diagnostics, not from the fresh reading passed to
      // the check methods.
      if (Convert.ToDouble(this.m_preTestDiagnosticData.Lc1Trim) > maxLc1MvOutput)
      {
        resultStatusExplanation += Environment.NewLine + $"Load Cell 1 is over the maximum value of {maxLc1MvOutput:F2} mV";
      }

      if (Convert.ToDouble(this.m_preTestDiagnosticData.Lc2Trim) > maxLc2MvOutput)
      {
        resultStatusExplanation += Environment.NewLine + $"Load Cell 2 is over the maximum value of {maxLc2MvOutput:F2} mV";
      }

      return resultStatusExplanation;
    }

    /// <summary>
    /// Resets every test and clears the log viewer before stepping back one tab; index 0 is the
    /// floor. Changing SelectedIndex raises the selection handler, which arms the tab that comes
    /// into view.
    /// </summary>
    private void BackButton_OnClick(object sender, RoutedEventArgs e)
    {
      this.DisableAllTests();
      this.ClearLogFileViewer();

      if (this.TestTabControl.SelectedIndex > 0)
      {
        this.TestTabControl.SelectedIndex -= 1;
      }
    }

    /// <summary>
    /// Same formula as AddCellHealthExplanation: a raw value of 1.0 mV plus a weight of 250 at 125
    /// per mV gives 3.0 mV.
    /// </summary>
    private double CalculateMaxMv(double lcRawMvOutput, double weight, double lbsPerMv)
    {
      return lcRawMvOutput + (weight / lbsPerMv);
    }

    /// <summary>
    /// Handles one placement in the corner sequence. Each Test click on the corner tab lands here.
    /// Progress between clicks lives in static CLSHealthResult fields, so the image choice and
    /// completion depend on CornerWeightsTested after the check, not on state kept in this window.
    /// </summary>
    private void CheckCornerWeightAccuracy(IndicatorViewModelData indicatorData, ClsmSnapshot snapshotData, DiagnosticViewModelData diagnosticData)
    {
      double testTargetWeight1 = Convert.ToDouble(this.CornerWeightTextBox.Text);
      var testObject = new TestCLSHealth(this.m_preTestIndicatorData, this.m_preTestDiagnosticData, indicatorData, snapshotData, diagnosticData, Convert.ToDouble(this.CornerWeightTextBox.Text));

      // When the status already shows a finished PASSED or FAILED result, the static counters are
      // zeroed so that this reading starts a new sequence.
      if (this.CornerWeightStatusTextBlock.Text.Contains("PASSED") || this.CornerWeightStatusTextBlock.Text.Contains("FAILED"))
      {
        CLSHealthResult.CornerTestWeights = new double[4] { 0, 0, 0, 0 };
        CLSHealthResult.CornerWeightsTested = 0;
      }

      // The switch below reads CornerWeightsTested after this call returns.
      CLSHealthResult result = testObject.IsCornerWeightCheckOk();
      // The text block gets the explanation before AddCellHealthExplanation extends it. The
      // extended text goes to the log and, at the fourth position, to this block.
      this.CornerWeightStatusTextBlock.Text = result.StatusDescription;
      this.CornerWeightTestExplanationTextBlock.Text = result.StatusExplanation;
      result.StatusExplanation = this.AddCellHealthExplanation(result.StatusExplanation, testTargetWeight1);

      // Counter values 1 to 3 show the fork for the next placement. Values 0 and 4 leave the image
      // unchanged, and 4 is handled below.
      switch (CLSHealthResult.CornerWeightsTested)
      {
        case 1: // 2. Place weight (know weight) on Fork B.
          this.CornerWeighPositionImageControl.Source = new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Corner Test_B.png"));
          break;

        case 2: // 3. Place weight on Fork C.
          this.CornerWeighPositionImageControl.Source = new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Corner Test_C.png"));
          break;

        case 3: // 4. Place weight on Fork D.
          this.CornerWeighPositionImageControl.Source = new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Corner Test_D.png"));
          break;
      }

      // Four readings complete the sequence: show the verdict, write one log entry and zero the
      // counters for the next run.
      if (CLSHealthResult.CornerWeightsTested == 4)
      {
        this.CornerWeightTestExplanationTextBlock.Text = result.StatusExplanation;
        // A pass needs this exact description, while a fail only needs FAILED somewhere in it. Any
        // other text, including other wording that contains PASSED, is shown as a warning.
        if (result.StatusDescription == "Corner Weight Check Status: PASSED")
        {
          this.ShowCornerWeightResultPassed();
        }
        else if (result.StatusDescription.Contains("FAILED"))
        {
          this.ShowCornerWeightResultFailed();
        }
        else
        {
          this.ShowCornerWeightResultWarning();
        }

        // Reports the baseline cell mV against the configured range as read at logging time.
        string configuredMvTestString = this.GetConfiguredMvTestString();
        string[] actualWeights = new string[4] { string.Empty, string.Empty, string.Empty, string.Empty };
        // Every entry tests the same current display string. If the last reading contains the
        // _____, ^^^^^ or ~~~~~ marker, or equals Invalid, all four entries get the matching
        // label. Otherwise entry i is the stored corner weight with the current units.
        for (int i = 0; i < 4; i++)
        {
          if (indicatorData.WeightDisplayString.Contains("_____"))
          {
            actualWeights[i] = "Underload";
          }
          else if (indicatorData.WeightDisplayString.Contains("^^^^^"))
          {
            actualWeights[i] = "Overload";
          }
          else if (indicatorData.WeightDisplayString.Contains("~~~~~") || indicatorData.WeightDisplayString.Equals("Invalid", StringComparison.OrdinalIgnoreCase))
          {
            actualWeights[i] = "Invalid";
          }
          else
          {
            actualWeights[i] = CLSHealthResult.CornerTestWeights[i].ToString(CultureInfo.CurrentCulture) + " " + indicatorData.Units;
          }
        }

        // Collapses the description to PASSED, FAILED or WARNING for the Result line.
        string resultStatus = this.GetResultStatus(result.StatusDescription);
        // Array entries 0 to 3 are written as positions A to D. Replacing CRLF with CRLF plus
        // padding lines up the explanation's continuation lines, such as those added by
        // AddCellHealthExplanation, under its first line when Environment.NewLine is CRLF, as on
        // Windows.
        this.m_logger.Log(Environment.NewLine
                  + "  " + "Corner Weight Test" + Environment.NewLine
                  + this.PreTestDescription + Environment.NewLine
                  + "  " + "TEST DATA" + Environment.NewLine
                  + $"    Target Weight: {testTargetWeight1} {indicatorData.Units}{Environment.NewLine}"
                  + "    " + "Actual Weight Right Back (A): " + actualWeights[0] + Environment.NewLine
                  + "    " + "Actual Weight Right Front (B): " + actualWeights[1] + Environment.NewLine
                  + "    " + "Actual Weight Left Back (C): " + actualWeights[2] + Environment.NewLine
                  + "    " + "Actual Weight Left Front (D): " + actualWeights[3] + Environment.NewLine
                  + configuredMvTestString
                  + "    " + "Result: " + resultStatus + Environment.NewLine
                  + "    " + "Result Description: " + result.StatusExplanation.Replace("\r\n", "\r\n                        ") + this.AdditionalTestDescription);
        // Cleared after logging so the next Test click starts a fresh four-reading sequence.
        CLSHealthResult.CornerTestWeights = new double[4] { 0, 0, 0, 0 };
        CLSHealthResult.CornerWeightsTested = 0;
      }
    }

    /// <summary>
    /// Passes zero as the target weight. Unlike the other checks, this method catches exceptions
    /// from the check itself: the error is logged, its message replaces the status text, and no
    /// result control is shown.
    /// </summary>
    private void CheckDeviceHealth(IndicatorViewModelData indicatorData, ClsmSnapshot snapshotData, DiagnosticViewModelData diagnosticData)
    {
      var testObject = new TestCLSHealth(this.m_preTestIndicatorData, this.m_preTestDiagnosticData, indicatorData, snapshotData, diagnosticData, 0);
      CLSHealthResult result;
      try
      {
        result = testObject.IsDeviceHealthOk();
      }
      catch (Exception ex)
      {
        this.m_logger.Log("Error in CheckDeviceHealth: " + ex);
        this.ScaleStatusTextBlock.Text = ex.Message ?? "";
        return;
      }

      string resultStatus = this.GetResultStatus(result.StatusDescription);

      // The entry is written before the UI is updated, so it is logged even if a later step
      // throws.
      this.m_logger.Log(Environment.NewLine
                + "  " + "Scale Health Test" + Environment.NewLine
                + this.PreTestDescription + Environment.NewLine
                + "  " + "TEST DATA" + Environment.NewLine
                + "    " + "Scale Weight: " + indicatorData.WeightDisplayString.TrimStart(Array.Empty<char>()) + " " + indicatorData.Units + Environment.NewLine
                + "    " + "Result: " + resultStatus + Environment.NewLine
                + "    " + "Result Description: " + result.StatusExplanation
                + $"    Indicator Data Error: {indicatorData.DiagnosticStatusDescription}{Environment.NewLine}"
                + $"    Snapshot is Valid: {snapshotData.IsValid}{Environment.NewLine}"
                + "    " + "Underload Status: " + diagnosticData.UnderloadStatus + Environment.NewLine
                + "    " + "Overload Status: " + diagnosticData.OverloadStatus + Environment.NewLine
                + "    " + "Power Supply Status: " + diagnosticData.PowerSupplyStatus + Environment.NewLine
                + "    " + "Load Cell 1 Status: " + diagnosticData.CellOneRawMilliVolt + Environment.NewLine
                + "    " + "Load Cell 2 Status: " + diagnosticData.CellTwoRawMilliVolt + this.AdditionalTestDescription);

      this.ScaleStatusTextBlock.Text = result.StatusDescription;
      this.ScaleStatusTestExplanationTextBlock.Text = result.StatusExplanation;
      // Reads the single weight tab's text box on the health tab. Text that is not a number throws
      // FormatException here, after the log entry and status text are written, and the Test
      // handler's catch then leaves the result controls hidden.
      double testTargetWeight1 = Convert.ToDouble(this.SingleWeightTextBox.Text);
      result.StatusExplanation = this.AddCellHealthExplanation(result.StatusExplanation, testTargetWeight1);
      // PASSED is checked first, so a description containing both words counts as passed.
      if (result.StatusDescription.Contains("PASSED"))
      {
        this.ShowScaleStatusResultPassed();
      }
      else if (result.StatusDescription.Contains("FAILED"))
      {
        this.ShowScaleStatusResultFailed();
      }
      else
      {
        this.ShowScaleStatusResultWarning();
      }
    }

    /// <summary>
    /// Passes zero as the target weight and maps the result to one of three result controls and a
    /// pair of images.
    /// </summary>
    private void CheckPitchAndRoll(IndicatorViewModelData indicatorData, ClsmSnapshot snapshotData, DiagnosticViewModelData diagnosticData)
    {
      var testObject = new TestCLSHealth(this.m_preTestIndicatorData, this.m_preTestDiagnosticData, indicatorData, snapshotData, diagnosticData, 0);
      CLSHealthResult result = testObject.ArePitchAndRollAnglesOk();
      this.AngleStatusTextBlock.Text = result.StatusDescription;
      this.AngleTestExplanationTextBlock.Text = result.StatusExplanation;
      string resultStatus = this.GetResultStatus(result.StatusDescription);

      this.m_logger.Log(Environment.NewLine
                + "  " + "Angle Test" + Environment.NewLine
                + this.PreTestDescription + Environment.NewLine
                + "  " + "TEST DATA" + Environment.NewLine
                + "    " + "Scale Weight: " + indicatorData.WeightDisplayString.TrimStart(Array.Empty<char>()) + " " + indicatorData.Units + Environment.NewLine
                + "    " + "Result: " + resultStatus + Environment.NewLine
                + "    " + "Result Description: " + result.StatusExplanation + this.AdditionalTestDescription);

      // A pass shows the approved images; fail and warning both show the fail images and differ
      // only in which result control is visible.
      if (result.StatusDescription.Contains("PASSED"))
      {
        this.AngleTestResultPassControl.Visibility = Visibility.Visible;
        this.AngleTestResultFailControl.Visibility = Visibility.Hidden;
        this.AngleTestResultWarnControl.Visibility = Visibility.Hidden;
        this.AngleRollImageControl.Source =
            new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Angle Test_Approve Back.png"));
        this.AnglePitchImageControl.Source =
            new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Angle Test_approved Sdie.png"));
      }
      else if (result.StatusDescription.Contains("FAILED"))
      {
        this.AngleTestResultPassControl.Visibility = Visibility.Hidden;
        this.AngleTestResultFailControl.Visibility = Visibility.Visible;
        this.AngleTestResultWarnControl.Visibility = Visibility.Hidden;
        this.AngleRollImageControl.Source =
            new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Angle Test_Fail Back.png"));
        this.AnglePitchImageControl.Source =
            new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Angle Test_Fail Side.png"));
      }
      else
      {
        this.AngleTestResultPassControl.Visibility = Visibility.Hidden;
        this.AngleTestResultFailControl.Visibility = Visibility.Hidden;
        this.AngleTestResultWarnControl.Visibility = Visibility.Visible;
        this.AngleRollImageControl.Source =
            new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Angle Test_Fail Back.png"));
        this.AnglePitchImageControl.Source =
            new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Angle Test_Fail Side.png"));
      }
    }

    /// <summary>
    /// Unlike the other checks, this one takes the baseline as parameters; RunTest passes the
    /// window's own baseline fields.
    /// </summary>
    private void CheckSingleWeightAccuracy(IndicatorViewModelData indicatorData, ClsmSnapshot snapshotData, DiagnosticViewModelData diagnosticData, DiagnosticViewModelData preTestDiagnosticData, IndicatorViewModelData preTestIndicatorData)
    {
      double testTargetWeight = Convert.ToDouble(this.SingleWeightTextBox.Text);
      var testObject = new TestCLSHealth(preTestIndicatorData, preTestDiagnosticData, indicatorData, snapshotData, diagnosticData, testTargetWeight);
      CLSHealthResult result = testObject.IsSingleWeightCheckOk();
      this.SingleWeightStatusTextBlock.Text = result.StatusDescription;
      this.SingleWeightTestExplanationTextBlock.Text = result.StatusExplanation;
      result.StatusExplanation = this.AddCellHealthExplanation(result.StatusExplanation, testTargetWeight);

      string configuredMvTestString = this.GetConfiguredMvTestString();
      string resultStatus = this.GetResultStatus(result.StatusDescription);
      // Both the target and the actual weight carry the baseline reading's units, not the fresh
      // reading's units.
      this.m_logger.Log(Environment.NewLine
                + "  " + "Single Weight Test" + Environment.NewLine
                + this.PreTestDescription + Environment.NewLine
                + "  " + "TEST DATA" + Environment.NewLine
                + $"    Target Weight: {testTargetWeight} {preTestIndicatorData.Units}{Environment.NewLine}"
                + "    " + "Actual Weight: " + indicatorData.WeightDisplayString.TrimStart(Array.Empty<char>()) + " " + preTestIndicatorData.Units + Environment.NewLine
                + configuredMvTestString
                + "    " + "Result: " + resultStatus + Environment.NewLine
                + "    " + "Result Description: " + result.StatusExplanation + this.AdditionalTestDescription);

      if (result.StatusDescription.Contains("PASSED"))
      {
        this.ShowSingleWeightResultPassed();
      }
      else if (result.StatusDescription.Contains("FAILED"))
      {
        this.ShowSingleWeightResultFailed();
      }
      else
      {
        this.ShowSingleWeightResultWarning();
      }
    }

    private void ClearLogFileViewer()
    {
      this.ShowLogFileData(string.Empty);
    }

    /// <summary>
    /// Arms the angle test. The reset runs first to clear stale results and images. The handler
    /// then shows the position overlay, hides the spirit level and swaps which button is enabled.
    /// </summary>
    private async void ConfirmAngleTestButton_Click(object sender, RoutedEventArgs e)
    {
      this.ResetAngleTest();
      this.ResetAnglePositionImages();
      this.ShowAnglePositionImages();

      this.HideAngleSpiritLevel();

      this.TestAngleButton.IsEnabled = true;
      this.ConfirmAngleTestButton.IsEnabled = false;
      this.AngleStatusTextBlock.Text = "Gathering Pre-Test Diagnostics...";

      try
      {
        // A failure here is only traced and FormatPreTestDescription is skipped. Fields already
        // assigned by the partial load keep their new values, and the rest keep their old ones.
        await this.LoadPreTestDataAsync();
        this.FormatPreTestDescription();
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }

      // A null baseline, left by a failed first load, makes the comparison false, so the normal
      // instruction still appears.
      this.AngleStatusTextBlock.Text = string.Equals(this.m_preTestIndicatorData?.WeightDisplayString, "Invalid", StringComparison.OrdinalIgnoreCase) ? "The weight is Invalid." : INSTRUCTION_ANGLE;
    }

    private async void ConfirmCornerWeightButton_Click(object sender, RoutedEventArgs e)
    {
      // Rejects a non-numeric target before any state changes; the value is parsed again with the
      // same culture when the test runs.
      if (!double.TryParse(this.CornerWeightTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out _))
      {
        MessageBox.Show("Please enter a valid corner weight test target weight value.");
        return;
      }

      this.ResetCornerWeightTest();

      // Position A is the first placement; CheckCornerWeightAccuracy sets the later positions as
      // the counter advances.
      this.CornerWeighPositionImageControl.Source = new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Corner Test_A.png"));
      this.ShowCornerWeightPositionImage();

      this.HideCornerWeightSpiritLevel();

      this.ConfirmCornerWeightButton.IsEnabled = false;
      this.TestCornerWeightButton.IsEnabled = true;
      this.CornerWeightStatusTextBlock.Text = "Gathering Pre-Test Diagnostics...";

      try
      {
        await this.LoadPreTestDataAsync();
        this.FormatPreTestDescription();
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }

      this.CornerWeightStatusTextBlock.Text = string.Equals(this.m_preTestIndicatorData?.WeightDisplayString, "Invalid", StringComparison.OrdinalIgnoreCase) ? "The weight is Invalid.\r\nPlease add the known weight to the Back Right Fork." : INSTRUCTION_CORNER_WEIGHT;
    }

    /// <summary>
    /// No target is validated here, although CheckDeviceHealth later parses the single weight tab's
    /// text box.
    /// </summary>
    private async void ConfirmScaleStatusButton_Click(object sender, RoutedEventArgs e)
    {
      this.ResetScaleStatusTest();

      this.HideScaleStatusSpiritLevel();

      this.TestScaleStatusButton.IsEnabled = true;
      this.ConfirmScaleStatusButton.IsEnabled = false;
      this.ScaleStatusTextBlock.Text = "Gathering Pre-Test Diagnostics...";

      try
      {
        await this.LoadPreTestDataAsync();
        this.FormatPreTestDescription();
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }

      this.ScaleStatusTextBlock.Text = string.Equals(this.m_preTestIndicatorData?.WeightDisplayString, "Invalid", StringComparison.OrdinalIgnoreCase) ? "The weight is Invalid." : INSTRUCTION_SCALE_STATUS;
    }

    /// <summary>
    /// Same flow as the corner Confirm handler, except that no image source is set before the
    /// overlay is shown.
    /// </summary>
    private async void ConfirmSingleWeightButton_Click(object sender, RoutedEventArgs e)
    {
      if (!double.TryParse(this.SingleWeightTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out _))
      {
        MessageBox.Show("Please enter a valid single weight test target weight value.");
        return;
      }

      this.ResetSingleWeightTest();

      this.ShowSingleWeightPositionImage();

      this.HideSingleWeightSpiritLevel();

      this.TestSingleWeightButton.IsEnabled = true;
      this.ConfirmSingleWeightButton.IsEnabled = false;
      this.SingleWeightStatusTextBlock.Text = "Gathering Pre-Test Diagnostics...";

      try
      {
        await this.LoadPreTestDataAsync();
        this.FormatPreTestDescription();
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }

      if (string.Equals(this.m_preTestIndicatorData?.WeightDisplayString, "Invalid", StringComparison.OrdinalIgnoreCase))
      {
        this.SingleWeightStatusTextBlock.Text = "The weight is Invalid.\r\nPlease add the known weight using both forks.";
      }
      else
      {
        this.SingleWeightStatusTextBlock.Text = INSTRUCTION_SINGLE_WEIGHT;
      }
    }

    /// <summary>
    /// Returns every test tab to confirm-first and zeros the corner counters; the baseline fields
    /// and AdditionalTestDescription are left unchanged.
    /// </summary>
    private void DisableAllTests()
    {
      this.ResetSingleWeightTest();
      this.ResetCornerWeightTest();
      this.ResetAngleTest();
      this.ResetDeviceHealthTest();
    }

    /// <summary>
    /// Moves home before resetting. The selection handler only sets the title for the home tab, so
    /// the reset here is what clears the test tabs.
    /// </summary>
    private void FinishButton_OnClick(object sender, RoutedEventArgs e)
    {
      this.TestTabControl.SelectedIndex = HOME_INDEX;

      this.DisableAllTests();
      this.ClearLogFileViewer();
    }

    /// <summary>
    /// Builds the ADDITIONAL TEST DATA block from the fresh readings. The marker checks here use
    /// three-character ~~~ and ^^^ and a case-sensitive Invalid, unlike the five-character,
    /// case-insensitive checks in CheckCornerWeightAccuracy.
    /// </summary>
    private void FormatAdditionalTestData(IndicatorViewModelData indicatorData, ClsmSnapshot snapshotData, DiagnosticViewModelData diagnosticData)
    {
      if (!indicatorData.WeightDisplayString.Contains("~~~") && !indicatorData.WeightDisplayString.Contains("^^^") && !indicatorData.WeightDisplayString.Contains("_____") && !indicatorData.WeightDisplayString.Contains("Invalid"))
      {
        // The displayed weight is parsed as a number and passed to CalculateMaxMv with the
        // baseline raw mV. For example, a baseline of 1.0 mV, a display of 250 and 125 per mV give
        // 3.000000 mV. A display string that is neither a marker nor a number throws
        // FormatException, which stops RunTest before any check runs.
        double maxLc1MvOutput = this.CalculateMaxMv(this.m_preTestDiagnosticData.CellOneRawMilliVoltValue, Convert.ToDouble(indicatorData.WeightDisplayString), Convert.ToDouble(Properties.Settings.Default.lbsPerMV));
        double maxLc2MvOutput = this.CalculateMaxMv(this.m_preTestDiagnosticData.CellTwoRawMilliVoltValue, Convert.ToDouble(indicatorData.WeightDisplayString), Convert.ToDouble(Properties.Settings.Default.lbsPerMV));

        this.AdditionalTestDescription = Environment.NewLine
                    + "  " + "ADDITIONAL TEST DATA" + Environment.NewLine
                    + "    " + "Scale Weight: " + indicatorData.WeightDisplayString.TrimStart(Array.Empty<char>()) + " " + indicatorData.Units + Environment.NewLine
                    + $"    Max Load Cell 1: {maxLc1MvOutput:F6} mV{Environment.NewLine}"
                    + $"    Max Load Cell 2: {maxLc2MvOutput:F6} mV{Environment.NewLine}"
                    + "    " + "Load Cell 1 mV: " + diagnosticData.CellOneRawMilliVolt + " mV" + Environment.NewLine
                    + "    " + "Load Cell 2 mV: " + diagnosticData.CellTwoRawMilliVolt + " mV" + Environment.NewLine
                    + "    " + "Pitch Angle: " + indicatorData.PitchDisplayString + " degrees" + Environment.NewLine
                    + "    " + "Roll Angle: " + indicatorData.RollDisplayString + " degrees" + Environment.NewLine
                    + "    " + "UID: " + snapshotData.ScaleSerialNumber + Environment.NewLine
                    + "    " + "User Mode: " + this.m_systemUserMode;
      }
      else
      {
        // Marker readings cannot be parsed, so the max mV lines and the units are left out.
        this.AdditionalTestDescription = Environment.NewLine
                    + "  " + "ADDITIONAL TEST DATA" + Environment.NewLine
                    + "    " + "Scale Weight: " + indicatorData.WeightDisplayString.TrimStart(Array.Empty<char>()) + " " + Environment.NewLine
                    + "    " + "Load Cell 1 mV: " + diagnosticData.CellOneRawMilliVolt + " mV" + Environment.NewLine
                    + "    " + "Load Cell 2 mV: " + diagnosticData.CellTwoRawMilliVolt + " mV" + Environment.NewLine
                    + "    " + "Pitch Angle: " + indicatorData.PitchDisplayString + " degrees" + Environment.NewLine
                    + "    " + "Roll Angle: " + indicatorData.RollDisplayString + " degrees" + Environment.NewLine
                    + "    " + "UID: " + snapshotData.ScaleSerialNumber + Environment.NewLine
                    + "    " + "User Mode: " + this.m_systemUserMode;
      }
    }

    /// <summary>
    /// Builds the PRE-TEST DATA block that heads every log entry until the next Confirm click. It
    /// needs all three baseline fields; a null field throws, and the Confirm handler only traces
    /// the error.
    /// </summary>
    private void FormatPreTestDescription()
    {
      string configuredMvTestString;
      // The range test is inclusive at both ends: with limits of 0 and 7.5, a cell at exactly 7.5
      // mV is reported as within.
      if (this.m_preTestDiagnosticData.CellOneRawMilliVoltValue >= this.GetMinLoadCellMv() && this.m_preTestDiagnosticData.CellOneRawMilliVoltValue <= this.GetMaxLoadCellMv())
      {
        configuredMvTestString = "    "
                    + "The mV for" + $" cell 1 is within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }
      else
      {
        configuredMvTestString = "    "
                    + "The mV for" + $" cell 1 is not within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }

      if (this.m_preTestDiagnosticData.CellTwoRawMilliVoltValue >= this.GetMinLoadCellMv() && this.m_preTestDiagnosticData.CellTwoRawMilliVoltValue <= this.GetMaxLoadCellMv())
      {
        configuredMvTestString += "    "
                    + "The mV for" + $" cell 2 is within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }
      else
      {
        configuredMvTestString += "    "
                    + "The mV for" + $" cell 2 is not within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }

      this.PreTestDescription = "  " + "PRE-TEST DATA" + Environment.NewLine
                + "    " + "Scale Weight: " + this.m_preTestIndicatorData.WeightDisplayString.TrimStart(Array.Empty<char>()) + " " + this.m_preTestIndicatorData.Units + Environment.NewLine
                + "    " + "Load Cell 1 mV: " + this.m_preTestDiagnosticData.CellOneRawMilliVolt + " mV" + Environment.NewLine
                + "    " + "Load Cell 2 mV: " + this.m_preTestDiagnosticData.CellTwoRawMilliVolt + " mV" + Environment.NewLine
                + configuredMvTestString
                + "    " + "Pitch Angle: " + this.m_preTestIndicatorData.PitchDisplayString + " degrees" + Environment.NewLine
                + "    " + "Roll Angle: " + this.m_preTestIndicatorData.RollDisplayString + " degrees" + Environment.NewLine
                + "    " + "UID: " + this.m_preTestSnapshotData.ScaleSerialNumber + Environment.NewLine
                + "    " + "User Mode: " + this.m_systemUserMode;
    }

    /// <summary>
    /// A null setting and a failed settings read both return DEFAULT_BASE_ADDRESS; the error is
    /// only traced.
    /// </summary>
    private static string GetApiAddress()
    {
      try
      {
        return Properties.Settings.Default.apiAddress ?? DEFAULT_BASE_ADDRESS;
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
        return DEFAULT_BASE_ADDRESS;
      }
    }

    /// <summary>
    /// Rebuilds the configured-range lines of FormatPreTestDescription from the baseline mV,
    /// rereading min and max from settings each time a weight test logs.
    /// </summary>
    private string GetConfiguredMvTestString()
    {
      string configuredMvTestString;
      if (this.m_preTestDiagnosticData.CellOneRawMilliVoltValue >= this.GetMinLoadCellMv() && this.m_preTestDiagnosticData.CellOneRawMilliVoltValue <= this.GetMaxLoadCellMv())
      {
        configuredMvTestString = "    "
                    + "The mV for" + $" cell 1 is within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }
      else
      {
        configuredMvTestString = "    "
                    + "The mV for" + $" cell 1 is not within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }

      if (this.m_preTestDiagnosticData.CellTwoRawMilliVoltValue >= this.GetMinLoadCellMv() && this.m_preTestDiagnosticData.CellTwoRawMilliVoltValue <= this.GetMaxLoadCellMv())
      {
        configuredMvTestString += "    "
                    + "The mV for" + $" cell 2 is within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }
      else
      {
        configuredMvTestString += "    "
                    + "The mV for" + $" cell 2 is not within the configured min and max. of {this.GetMinLoadCellMv()} and {this.GetMaxLoadCellMv()}." + Environment.NewLine;
      }

      return configuredMvTestString;
    }

    /// <summary>
    /// A synchronous call, unlike the indicator and snapshot reads.
    /// </summary>
    private DiagnosticViewModelData GetDiagnosticViewModelData()
    {
      return this.m_diagnosticEngine.GetDiagnosticViewModelData();
    }

    /// <summary>
    /// Creates a new processor for every read; nothing is cached between calls.
    /// </summary>
    private static async Task<IndicatorViewModelData> GetIndicatorViewModelData()
    {
      var processor = new IndicatorViewModelDataProcessor();
      return await processor.GetIndicatorViewModelData();
    }

    /// <summary>
    /// Returns 7.5 mV when the setting cannot be read.
    /// </summary>
    private double GetMaxLoadCellMv()
    {
      try
      {
        return Properties.Settings.Default.maximumLoadCellMV;
      }
      catch (Exception)
      {
        return MAXIMUM_LOAD_CELL_MV;
      }
    }

    /// <summary>
    /// Returns 0 mV when the setting cannot be read.
    /// </summary>
    private double GetMinLoadCellMv()
    {
      try
      {
        return Properties.Settings.Default.minimumLoadCellMV;
      }
      catch (Exception)
      {
        return MINIMUM_LOAD_CELL_MV;
      }
    }

    /// <summary>
    /// PASSED wins over FAILED, and text with neither word, including an empty string, becomes
    /// WARNING.
    /// </summary>
    private string GetResultStatus(string statusDescription)
    {
      if (statusDescription.Contains("PASSED"))
      {
        return "PASSED";
      }

      return statusDescription.Contains("FAILED") ? "FAILED" : "WARNING";
    }

    private static async Task<ClsmSnapshot> GetSnapshotViewModelData()
    {
      var processor = new SnapshotViewModelDataProcessor();
      return await processor.GetSnapshot();
    }

    /// <summary>
    /// Keeps only the second item of the tuple from the mode requester.
    /// </summary>
    private async Task<string> GetUserModeAsync()
    {
      return (await this.m_modeRequester.GetModeAsync().ConfigureAwait(false)).Item2;
    }

    /// <summary>
    /// Clears the angle image sources as well as hiding the overlay, so old pass or fail images do
    /// not reappear when the overlay is shown again.
    /// </summary>
    private void HideAnglePositionImages()
    {
      this.ResetAnglePositionImages();
      this.AngleTestOverlay.Visibility = Visibility.Hidden;
    }

    private void HideAngleSpiritLevel()
    {
      this.AngleSpiritLevelOverlay.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Called at the start of each angle Test click; CheckPitchAndRoll then sets fresh images.
    /// </summary>
    private void HideAngleTestResultImage()
    {
      this.ResetAnglePositionImages();

      this.AngleTestResultPassControl.Visibility = Visibility.Hidden;
      this.AngleTestResultFailControl.Visibility = Visibility.Hidden;
      this.AngleTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void HideCornerWeightPositionImage()
    {
      this.CornerTestOverlay.Visibility = Visibility.Hidden;
    }

    private void HideCornerWeightResultImage()
    {
      this.CornerWeighTestResultPassControl.Visibility = Visibility.Hidden;
      this.CornerWeighTestResultFailControl.Visibility = Visibility.Hidden;
      this.CornerWeighTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void HideCornerWeightSpiritLevel()
    {
      this.CornerWeightSpiritLevelOverlay.Visibility = Visibility.Hidden;
    }

    private void HideScaleStatusResultImage()
    {
      this.ScaleStatusTestResultPassControl.Visibility = Visibility.Hidden;
      this.ScaleStatusTestResultFailControl.Visibility = Visibility.Hidden;
      this.ScaleStatusTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void HideScaleStatusSpiritLevel()
    {
      this.ScaleStatusSpiritLevelOverlay.Visibility = Visibility.Hidden;
    }

    private void HideSingleWeightPositionImage()
    {
      this.SingleWeightTestOverlay.Visibility = Visibility.Hidden;
    }

    private void HideSingleWeightResultImage()
    {
      this.SingleWeighTestResultPassControl.Visibility = Visibility.Hidden;
      this.SingleWeighTestResultFailControl.Visibility = Visibility.Hidden;
      this.SingleWeighTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void HideSingleWeightSpiritLevel()
    {
      this.SingleWeightSpiritLevelOverlay.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Run by the selection handler when the angle tab opens: only Confirm is usable until a
    /// baseline is loaded. The status text is not reset here.
    /// </summary>
    private void InitializeAngleTest()
    {
      this.TestAngleButton.IsEnabled = false;
      this.ConfirmAngleTestButton.IsEnabled = true;

      this.ShowAngleSpiritLevel();
    }

    private void InitializeCornerWeightTest()
    {
      this.TestCornerWeightButton.IsEnabled = false;
      this.ConfirmCornerWeightButton.IsEnabled = true;

      this.ShowCornerWeightSpiritLevel();
    }

    private void InitializeScaleStatusTest()
    {
      this.TestScaleStatusButton.IsEnabled = false;
      this.ConfirmScaleStatusButton.IsEnabled = true;

      this.ShowScaleStatusSpiritLevel();
    }

    private void InitializeSingleWeightTest()
    {
      this.TestSingleWeightButton.IsEnabled = false;
      this.ConfirmSingleWeightButton.IsEnabled = true;

      this.ShowSingleWeightSpiritLevel();
    }

    /// <summary>
    /// Reads the log synchronously on the UI thread behind a wait cursor. On failure the error is
    /// traced and the viewer keeps its previous text; the finally block always restores the arrow
    /// cursor.
    /// </summary>
    private void LoadLogFileIntoViewer()
    {
      this.Cursor = Cursors.Wait;

      try
      {
        var logger = new Logger("ScaleTest");
        this.ShowLogFileData(logger.GetLogData());
      }
      catch (Exception ex)
      {
        Trace.Write(ex.ToString());
      }
      finally
      {
        this.Cursor = Cursors.Arrow;
      }
    }

    /// <summary>
    /// Loads the baseline in a fixed order and assigns each field as soon as its read completes.
    /// ConfigureAwait(false) on the last await does not affect callers, which resume on the UI
    /// thread through their own await.
    /// </summary>
    private async Task LoadPreTestDataAsync()
    {
      this.m_preTestIndicatorData = await GetIndicatorViewModelData();
      this.m_preTestSnapshotData = await GetSnapshotViewModelData();
      this.m_preTestDiagnosticData = this.GetDiagnosticViewModelData();
      this.m_systemUserMode = await this.GetUserModeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Setting the index raises the selection handler, which loads the log when the tab changes.
    /// The explicit load here covers the case where the log tab is already selected and no change
    /// event fires.
    /// </summary>
    private void LogFileAccess_Click(object sender, RoutedEventArgs e)
    {
      this.TestTabControl.SelectedIndex = LOG_FILES_INDEX;
      this.LoadLogFileIntoViewer();
    }

    /// <summary>
    /// Resets all tests before stepping forward; LOG_FILES_INDEX is the ceiling. Unlike Back, this
    /// does not clear the log viewer.
    /// </summary>
    private void NextButton_OnClick(object sender, RoutedEventArgs e)
    {
      this.DisableAllTests();

      if (this.TestTabControl.SelectedIndex < LOG_FILES_INDEX)
      {
        this.TestTabControl.SelectedIndex += 1;
      }
    }

    private void ResetAnglePositionImages()
    {
      this.AngleRollImageControl.Source = null;
      this.AnglePitchImageControl.Source = null;
    }

    /// <summary>
    /// Restores the angle tab to confirm-first: instruction text, button states, spirit level
    /// shown, and images and result controls hidden.
    /// </summary>
    private void ResetAngleTest()
    {
      this.AngleStatusTextBlock.Text = CONFIRM_MESSAGE_2;
      this.AngleTestExplanationTextBlock.Text = string.Empty;
      this.ConfirmAngleTestButton.IsEnabled = true;
      this.TestAngleButton.IsEnabled = false;

      this.ShowAngleSpiritLevel();

      this.HideAnglePositionImages();
      this.HideAngleTestResultImage();
    }

    /// <summary>
    /// Also zeros the static corner counters, so a new Confirm starts the four-position sequence
    /// from the beginning.
    /// </summary>
    private void ResetCornerWeightTest()
    {
      this.CornerWeightStatusTextBlock.Text = CONFIRM_MESSAGE_1;
      this.CornerWeightTestExplanationTextBlock.Text = string.Empty;
      CLSHealthResult.CornerTestWeights = new double[4] { 0, 0, 0, 0 };
      CLSHealthResult.CornerWeightsTested = 0;

      this.ConfirmCornerWeightButton.IsEnabled = true;
      this.TestCornerWeightButton.IsEnabled = false;

      this.ShowCornerWeightSpiritLevel();
      this.HideCornerWeightPositionImage();
      this.HideCornerWeightResultImage();
    }

    /// <summary>
    /// Same steps as ResetScaleStatusTest; DisableAllTests calls this one and the health Confirm
    /// handler calls the other.
    /// </summary>
    private void ResetDeviceHealthTest()
    {
      this.ScaleStatusTextBlock.Text = CONFIRM_MESSAGE_2;
      this.ScaleStatusTestExplanationTextBlock.Text = string.Empty;
      this.ConfirmScaleStatusButton.IsEnabled = true;
      this.TestScaleStatusButton.IsEnabled = false;

      this.ShowScaleStatusSpiritLevel();
      this.HideScaleStatusResultImage();
    }

    private void ResetScaleStatusTest()
    {
      this.ScaleStatusTextBlock.Text = CONFIRM_MESSAGE_2;
      this.ScaleStatusTestExplanationTextBlock.Text = string.Empty;
      this.ConfirmScaleStatusButton.IsEnabled = true;
      this.TestScaleStatusButton.IsEnabled = false;

      this.ShowScaleStatusSpiritLevel();
      this.HideScaleStatusResultImage();
    }

    private void ResetSingleWeightTest()
    {
      this.SingleWeightStatusTextBlock.Text = CONFIRM_MESSAGE_1;
      this.SingleWeightTestExplanationTextBlock.Text = string.Empty;
      this.ConfirmSingleWeightButton.IsEnabled = true;
      this.TestSingleWeightButton.IsEnabled = false;

      this.ShowSingleWeightSpiritLevel();
      this.HideSingleWeightPositionImage();
      this.HideSingleWeightResultImage();
    }

    /// <summary>
    /// FormatAdditionalTestData runs first so each check appends this run's additional data to its
    /// log entry. The home, log and unknown indices run no check, but the additional data is still
    /// rebuilt.
    /// </summary>
    private void RunTest(IndicatorViewModelData indicatorData, ClsmSnapshot snapshotData, DiagnosticViewModelData diagnosticData)
    {
      this.FormatAdditionalTestData(indicatorData, snapshotData, diagnosticData);
      switch (this.TestTabControl.SelectedIndex)
      {
        case SINGLE_WEIGHT_INDEX:
          this.CheckSingleWeightAccuracy(indicatorData, snapshotData, diagnosticData, this.m_preTestDiagnosticData, this.m_preTestIndicatorData);
          break;

        case CORNER_WEIGHT_INDEX:
          this.CheckCornerWeightAccuracy(indicatorData, snapshotData, diagnosticData);
          break;

        case PITCH_ROLL_INDEX:
          this.CheckPitchAndRoll(indicatorData, snapshotData, diagnosticData);
          break;

        case DEVICE_HEALTH_INDEX:
          this.CheckDeviceHealth(indicatorData, snapshotData, diagnosticData);
          break;
      }
    }

    /// <summary>
    /// Saves the text the viewer shows, not the log file itself. WriteAllText replaces an existing
    /// file, and IO errors are not caught here.
    /// </summary>
    private void SaveAsButton_OnClick(object sender, RoutedEventArgs e)
    {
      var dlg = new Microsoft.Win32.SaveFileDialog { Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*" };
      if (dlg.ShowDialog().GetValueOrDefault())
      {
        string fileName = dlg.FileName;
        string logFileData = this.LogFileViewer.Text;

        File.WriteAllText(fileName, logFileData);
      }
    }

    private void ShowAnglePositionImages()
    {
      this.AngleTestOverlay.Visibility = Visibility.Visible;
    }

    private void ShowAngleSpiritLevel()
    {
      this.AngleSpiritLevelOverlay.Visibility = Visibility.Visible;
    }

    private void ShowCornerWeightPositionImage()
    {
      this.CornerTestOverlay.Visibility = Visibility.Visible;
    }

    private void ShowCornerWeightResultFailed()
    {
      this.CornerWeighTestResultPassControl.Visibility = Visibility.Hidden;
      this.CornerWeighTestResultFailControl.Visibility = Visibility.Visible;
      this.CornerWeighTestResultWarnControl.Visibility = Visibility.Hidden;
      this.CornerWeighPositionImageControl.Source = new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Corner Test_Result_Fail.png"));
    }

    private void ShowCornerWeightResultPassed()
    {
      this.CornerWeighTestResultPassControl.Visibility = Visibility.Visible;
      this.CornerWeighTestResultFailControl.Visibility = Visibility.Hidden;
      this.CornerWeighTestResultWarnControl.Visibility = Visibility.Hidden;
      this.CornerWeighPositionImageControl.Source = new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Corner Test_Result_Accept.png"));
    }

    private void ShowCornerWeightResultWarning()
    {
      this.CornerWeighTestResultPassControl.Visibility = Visibility.Hidden;
      this.CornerWeighTestResultFailControl.Visibility = Visibility.Hidden;
      this.CornerWeighTestResultWarnControl.Visibility = Visibility.Visible;
      this.CornerWeighPositionImageControl.Source = new BitmapImage(new Uri("pack://application:,,,/ScaleTest;component/Assets/PNG/Corner Test_Result_Tolerance.png"));
    }

    private void ShowCornerWeightSpiritLevel()
    {
      this.CornerWeightSpiritLevelOverlay.Visibility = Visibility.Visible;
    }

    private void ShowLogFileData(string logFileData)
    {
      this.LogFileViewer.Text = logFileData;
    }

    private void ShowScaleStatusResultFailed()
    {
      this.ScaleStatusTestResultPassControl.Visibility = Visibility.Hidden;
      this.ScaleStatusTestResultFailControl.Visibility = Visibility.Visible;
      this.ScaleStatusTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void ShowScaleStatusResultPassed()
    {
      this.ScaleStatusTestResultPassControl.Visibility = Visibility.Visible;
      this.ScaleStatusTestResultFailControl.Visibility = Visibility.Hidden;
      this.ScaleStatusTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void ShowScaleStatusResultWarning()
    {
      this.ScaleStatusTestResultPassControl.Visibility = Visibility.Hidden;
      this.ScaleStatusTestResultFailControl.Visibility = Visibility.Hidden;
      this.ScaleStatusTestResultWarnControl.Visibility = Visibility.Visible;
    }

    private void ShowScaleStatusSpiritLevel()
    {
      this.ScaleStatusSpiritLevelOverlay.Visibility = Visibility.Visible;
    }

    private void ShowSingleWeightPositionImage()
    {
      this.SingleWeightTestOverlay.Visibility = Visibility.Visible;
    }

    private void ShowSingleWeightResultFailed()
    {
      this.SingleWeighTestResultPassControl.Visibility = Visibility.Hidden;
      this.SingleWeighTestResultFailControl.Visibility = Visibility.Visible;
      this.SingleWeighTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void ShowSingleWeightResultPassed()
    {
      this.SingleWeighTestResultPassControl.Visibility = Visibility.Visible;
      this.SingleWeighTestResultFailControl.Visibility = Visibility.Hidden;
      this.SingleWeighTestResultWarnControl.Visibility = Visibility.Hidden;
    }

    private void ShowSingleWeightResultWarning()
    {
      this.SingleWeighTestResultPassControl.Visibility = Visibility.Hidden;
      this.SingleWeighTestResultFailControl.Visibility = Visibility.Hidden;
      this.SingleWeighTestResultWarnControl.Visibility = Visibility.Visible;
    }

    private void ShowSingleWeightSpiritLevel()
    {
      this.SingleWeightSpiritLevelOverlay.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Blanks the explanation and shows the testing message on the current tab before the awaited
    /// reads; if a read throws, this message stays.
    /// </summary>
    private void ShowTestAsRunning()
    {
      switch (this.TestTabControl.SelectedIndex)
      {
        case SINGLE_WEIGHT_INDEX:
          this.SingleWeightTestExplanationTextBlock.Text = string.Empty;
          this.SingleWeightStatusTextBlock.Text = TESTING_MESSAGE;
          break;

        case CORNER_WEIGHT_INDEX:
          this.CornerWeightTestExplanationTextBlock.Text = string.Empty;
          this.CornerWeightStatusTextBlock.Text = TESTING_MESSAGE;
          break;

        case PITCH_ROLL_INDEX:
          this.AngleTestExplanationTextBlock.Text = string.Empty;
          this.AngleStatusTextBlock.Text = TESTING_MESSAGE;
          break;

        case DEVICE_HEALTH_INDEX:
          this.ScaleStatusTestExplanationTextBlock.Text = string.Empty;
          this.ScaleStatusTextBlock.Text = TESTING_MESSAGE;
          break;
      }
    }

    private void StartSingleInstanceApplication()
    {
      // Without a Global prefix the mutex name is scoped to the current Windows session, so
      // instances in other sessions do not see each other.
      const string appName = "Virtui3ScaleTestApp";
      bool createdNew;

      // The named mutex is requested as initially owned. createdNew is false when another process
      // already created it. The field keeps it from being collected, and so released, while the app runs.
      this.m_singleInstanceMutex = new Mutex(true, appName, out createdNew);

      // Environment.Exit ends the process at once with exit code 0.
      if (!createdNew)
      {
        // App is already running! Exiting the application
        Environment.Exit(0);
      }
    }

    /// <summary>
    /// Hides previous results and disables Test while the reads run, then reruns the check on fresh
    /// data. Any exception is only traced, and the finally block re-enables Test so the check can
    /// be repeated.
    /// </summary>
    private async void TestAngleButton_Click(object sender, RoutedEventArgs e)
    {
      this.HideAngleTestResultImage();
      this.TestAngleButton.IsEnabled = false;

      try
      {
        this.ShowTestAsRunning();
        // Fresh data is read in the same order as the baseline in LoadPreTestDataAsync.
        var indicatorData = await GetIndicatorViewModelData();
        var snapshotData = await GetSnapshotViewModelData();
        var diagnosticData = this.GetDiagnosticViewModelData();

        this.RunTest(indicatorData, snapshotData, diagnosticData);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }
      finally
      {
        this.TestAngleButton.IsEnabled = true;
      }
    }

    /// <summary>
    /// Same flow as the angle Test handler; each click here records one corner placement.
    /// </summary>
    private async void TestCornerWeightButton_Click(object sender, RoutedEventArgs e)
    {
      this.HideCornerWeightResultImage();
      this.TestCornerWeightButton.IsEnabled = false;

      try
      {
        this.ShowTestAsRunning();
        var indicatorData = await GetIndicatorViewModelData();
        var snapshotData = await GetSnapshotViewModelData();
        var diagnosticData = this.GetDiagnosticViewModelData();

        this.RunTest(indicatorData, snapshotData, diagnosticData);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }
      finally
      {
        this.TestCornerWeightButton.IsEnabled = true;
      }
    }

    /// <summary>
    /// Home shortcut: resets all tests, then selects the health tab, whose initializer runs through
    /// the selection handler. If that tab is already selected, no change event fires.
    /// </summary>
    private void TestFourButton_Click(object sender, RoutedEventArgs e)
    {
      this.DisableAllTests();
      this.TestTabControl.SelectedIndex = DEVICE_HEALTH_INDEX;
    }

    /// <summary>
    /// Same shortcut for the single weight tab.
    /// </summary>
    private void TestOneButton_Click(object sender, RoutedEventArgs e)
    {
      this.DisableAllTests();
      this.TestTabControl.SelectedIndex = SINGLE_WEIGHT_INDEX;
    }

    /// <summary>
    /// Same flow as the angle Test handler, for the health tab.
    /// </summary>
    private async void TestScaleStatusButton_Click(object sender, RoutedEventArgs e)
    {
      this.HideScaleStatusResultImage();
      this.TestScaleStatusButton.IsEnabled = false;

      try
      {
        this.ShowTestAsRunning();
        var indicatorData = await GetIndicatorViewModelData();
        var snapshotData = await GetSnapshotViewModelData();
        var diagnosticData = this.GetDiagnosticViewModelData();

        this.RunTest(indicatorData, snapshotData, diagnosticData);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }
      finally
      {
        this.TestScaleStatusButton.IsEnabled = true;
      }
    }

    /// <summary>
    /// Same flow as the angle Test handler, for the single weight tab.
    /// </summary>
    private async void TestSingleWeightButton_Click(object sender, RoutedEventArgs e)
    {
      this.HideSingleWeightResultImage();
      this.TestSingleWeightButton.IsEnabled = false;

      try
      {
        this.ShowTestAsRunning();
        var indicatorData = await GetIndicatorViewModelData();
        var snapshotData = await GetSnapshotViewModelData();
        var diagnosticData = this.GetDiagnosticViewModelData();

        this.RunTest(indicatorData, snapshotData, diagnosticData);
      }
      catch (Exception ex)
      {
        Trace.WriteLine(ex);
      }
      finally
      {
        this.TestSingleWeightButton.IsEnabled = true;
      }
    }

    /// <summary>
    /// Same shortcut for the angle tab.
    /// </summary>
    private void TestThreeButton_Click(object sender, RoutedEventArgs e)
    {
      this.DisableAllTests();
      this.TestTabControl.SelectedIndex = PITCH_ROLL_INDEX;
    }

    /// <summary>
    /// Sets the title. For the four test tabs it also enables Confirm and disables Test, and for
    /// the log tab it reloads the viewer. Any other index, including -1 when nothing is selected,
    /// blanks the title.
    /// </summary>
    private void TestTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      switch (this.TestTabControl.SelectedIndex)
      {
        case HOME_INDEX:
          this.TitleTextBlock.Text = TITLE_HOME;
          break;

        case SINGLE_WEIGHT_INDEX:
          this.TitleTextBlock.Text = TITLE_SINGLE_WEIGHT_TEST;
          this.InitializeSingleWeightTest();
          break;

        case CORNER_WEIGHT_INDEX:
          this.TitleTextBlock.Text = TITLE_CORNER_WEIGHT_TEST;
          this.InitializeCornerWeightTest();
          break;

        case PITCH_ROLL_INDEX:
          this.TitleTextBlock.Text = TITLE_ANGLE_TEST;
          this.InitializeAngleTest();
          break;

        case DEVICE_HEALTH_INDEX:
          this.TitleTextBlock.Text = TITLE_SCALE_STATUS_TEST;
          this.InitializeScaleStatusTest();
          break;

        case LOG_FILES_INDEX:
          this.TitleTextBlock.Text = TITLE_LOG_FILES;
          this.LoadLogFileIntoViewer();
          break;

        default:
          this.TitleTextBlock.Text = string.Empty;
          break;
      }
    }

    /// <summary>
    /// Same shortcut for the corner weight tab.
    /// </summary>
    private void TestTwoButton_Click(object sender, RoutedEventArgs e)
    {
      this.DisableAllTests();
      this.TestTabControl.SelectedIndex = CORNER_WEIGHT_INDEX;
    }
  }
}
