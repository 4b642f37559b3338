/*
 * Carries one set of diagnostic readings as text, plus an error flag and message, from the
 * diagnostic engine to its consumer; two readings are also exposed as numbers.
 */
namespace ScaleTest.ViewModel.Diagnostic
{
    using System ;

    public class DiagnosticViewModelData
    {
        /// <summary>
        /// Every string starts empty, so a fresh or error-only instance never exposes null
        /// readings.
        /// </summary>
        public DiagnosticViewModelData ( )
        {
            CellOneRawMilliVolt = string.Empty ;
            CellTwoRawMilliVolt = string.Empty ;
            CellConnectionStatus = string.Empty ;
            OverloadStatus = string.Empty ;
            UnderloadStatus = string.Empty ;
            PowerSupplyVoltage = string.Empty ;
            ExcitationVoltage = string.Empty ;
            PowerSupplyStatus = string.Empty ;
            ExcitationStatus = string.Empty ;
            Lc1Trim = string.Empty ;
            Lc2Trim = string.Empty ;
            CellNoise = string.Empty ;
            ErrorMessage = string.Empty ;
            JBoxFirmwareVersion = string.Empty ;
            ZeroChange = string.Empty ;
        }

        public string CellConnectionStatus { get ; set ; }

        public string CellNoise { get ; set ; }

        public string CellOneRawMilliVolt { get ; set ; }

        public double CellOneRawMilliVoltValue
            =>
                string.IsNullOrEmpty ( CellOneRawMilliVolt ) ? 0.0 : Convert.ToDouble ( CellOneRawMilliVolt ) ;

        public string CellTwoRawMilliVolt { get ; set ; }

        /// <summary>
        /// Same conversion as CellOneRawMilliVoltValue, applied to the second cell's text.
        /// </summary>
        public double CellTwoRawMilliVoltValue
            =>
                string.IsNullOrEmpty ( CellTwoRawMilliVolt ) ? 0.0 : Convert.ToDouble ( CellTwoRawMilliVolt ) ;

        public string ErrorMessage { get ; set ; }

        public string ExcitationStatus { get ; set ; }

        public string ExcitationVoltage { get ; set ; }

        public bool IsError { get ; set ; }

        public string JBoxFirmwareVersion { get ; set ; }

        public string Lc1Trim { get ; set ; }

        public string Lc2Trim { get ; set ; }

        public string OverloadStatus { get ; set ; }

        public string PowerSupplyStatus { get ; set ; }

        public string PowerSupplyVoltage { get ; set ; }

        public string UnderloadStatus { get ; set ; }

        public string ZeroChange { get ; set ; }
    }
}
