/*
 * Holds one snapshot of scale diagnostics as display strings, plus an error flag and message that
 * DiagnosticViewModel shows in a dialog when IsError is true.
 */
namespace Client.ViewModel.Diagnostic
{
	public class DiagnosticViewModelData
	{
		/// <summary>
		/// Each string starts empty rather than null, so a new instance binds as blank fields.
		/// IsError keeps its default of false.
		/// </summary>
		public DiagnosticViewModelData()
		{
			this.CellOneRawMilliVolt = string.Empty;
			this.CellTwoRawMilliVolt = string.Empty;
			this.CellConnectionStatus = string.Empty;
			this.OverloadStatus = string.Empty;
			this.UnderloadStatus = string.Empty;
			this.PowerSupplyVoltage = string.Empty;
			this.ExcitationVoltage = string.Empty;
			this.PowerSupplyStatus = string.Empty;
			this.ExcitationStatus = string.Empty;
			this.Lc1Trim = string.Empty;
			this.Lc2Trim = string.Empty;
			this.CellNoise = string.Empty;
			this.ErrorMessage = string.Empty;
			this.JBoxFirmwareVersion = string.Empty;
			this.ZeroChange = string.Empty;
		}

		public string CellConnectionStatus { get; set; }

		public string CellOneRawMilliVolt { get; set; }

		public string CellTwoRawMilliVolt { get; set; }

		public string OverloadStatus { get; set; }

		public string UnderloadStatus { get; set; }

		public string PowerSupplyVoltage { get; set; }

		public string ExcitationVoltage { get; set; }

		public string PowerSupplyStatus { get; set; }

		public string ExcitationStatus { get; set; }

		public string Lc1Trim { get; set; }

		public string Lc2Trim { get; set; }

		public string CellNoise { get; set; }

		public bool IsError { get; set; }

		public string ErrorMessage { get; set; }

		public string JBoxFirmwareVersion { get; set; }

		public string ZeroChange { get; set; }
	}
}
