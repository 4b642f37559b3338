/*
 * Gathers a full set of diagnostic readings by sending one value request per reading through the
 * command dispatcher. It copies each reply's processed text into a DiagnosticViewModelData. The
 * readings are fetched one after another, in the fixed order of the list built in the constructor,
 * and each request blocks until its reply arrives. The first reply marked invalid ends the run,
 * and the caller then gets an error object instead of the partly filled data. A separate method
 * requests a diagnostic status clear and reports whether the reply type was acceptable.
 */
namespace ScaleTest.ViewModel.Diagnostic
{
    using System ;
    using System.Collections.Generic ;
    using Core.IO ;
    using Core.Model ;

    public class DiagnosticEngine : IDiagnosticEngine
    {
        private readonly ICommandDispatcher m_commandDispatcher ;
        /// <summary>
        /// Each entry sends one request, stores the reply text in the shared data object and
        /// returns the reply so the loop can check IsValid.
        /// </summary>
        private IList < Func < DiagnosticViewModelData , CommandResponse > > m_diagnosticCommands ;

        public DiagnosticEngine ( ICommandDispatcher commandDispatcher )
        {
            m_commandDispatcher = commandDispatcher ;
            CreateCommandList ( ) ;
        }

        public bool ClearDiagnosticFlags ( )
        {
            // Only Ok and Data count as cleared; IsValid is not
            // consulted here.
            CommandResponse response = GetCommandValueResponse ( CommandType.DiagnosticStatusClear ) ;
            return IsResponseTypeAcceptable ( response.CommandResponseType ) ;
        }

        public DiagnosticViewModelData GetDiagnosticViewModelData ( )
        {
            DiagnosticViewModelData viewModelData = new DiagnosticViewModelData ( ) ;
            // Because success starts as true, an empty list would return an empty, non-error data
            // object.
            bool success = true ;
            CommandResponse returnResponse = new CommandResponse ( ) ;
            foreach ( Func < DiagnosticViewModelData , CommandResponse > command in m_diagnosticCommands )
            {
                // Checked before each step, so no further requests are sent after an invalid
                // reply. If the overload status reply is invalid, for example, the ten later steps
                // are skipped.
                if ( false == success )
                {
                    break ;
                }

                // The same viewModelData instance is passed to every step, so readings accumulate
                // across the loop.
                returnResponse = command ( viewModelData ) ;
                success = returnResponse.IsValid ;
            }

            // On failure the partly filled object is dropped, and a fresh one carries only IsError
            // and the failing reply's UserMessage, so every reading in it is an empty string.
            return success
                       ? viewModelData
                       : new DiagnosticViewModelData { IsError = true , ErrorMessage = returnResponse.UserMessage } ;
        }

        private void CreateCommandList ( )
        {
            // List order is the order in which the requests are sent, so moving an entry changes
            // which readings are lost when an earlier one fails.
            m_diagnosticCommands = new List < Func < DiagnosticViewModelData , CommandResponse > >
                                   {
                                       GetCellOneMilliVolt ,
                                       GetCellTwoMilliVolt ,
                                       GetCellConnectionStatus ,
                                       GetOverloadStatus ,
                                       GetUnderloadStatus ,
                                       GetPowerSupplyVoltage ,
                                       GetPowerSupplyStatus ,
                                       GetExcitationVoltage ,
                                       GetExcitationStatus ,
                                       GetLc1Trim ,
                                       GetLc2Trim ,
                                       GetCellNoise ,
                                       GetFirmwareVersion ,
                                       GetZeroChange
                                   } ;
        }

        /// <summary>
        /// Like the other Get steps, this stores ProcessedResponse even when the reply is invalid;
        /// the value is discarded only if the run fails.
        /// </summary>
        private CommandResponse GetCellConnectionStatus ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.CellConnectionStatus ) ;
            viewModelData.CellConnectionStatus = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetCellNoise ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.CellNoise ) ;
            viewModelData.CellNoise = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetCellOneMilliVolt ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.Lc1RawVoltage ) ;
            viewModelData.CellOneRawMilliVolt = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetCellTwoMilliVolt ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.Lc2RawVoltage ) ;
            viewModelData.CellTwoRawMilliVolt = response.ProcessedResponse ;
            return response ;
        }

        /// <summary>
        /// Blocks the calling thread on the dispatcher's task. GetAwaiter().GetResult() rethrows a
        /// failed request's exception directly rather than wrapped in an AggregateException, and
        /// nothing in this class catches it.
        /// </summary>
        private CommandResponse GetCommandValueResponse ( CommandType command )
        {
            return m_commandDispatcher.RequestValueAsync ( command ).GetAwaiter ( ).GetResult ( ) ;
        }

        private CommandResponse GetExcitationStatus ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.ExcitationStatus ) ;
            viewModelData.ExcitationStatus = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetExcitationVoltage ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.ExcitationVoltage ) ;
            viewModelData.ExcitationVoltage = response.ProcessedResponse ;
            return response ;
        }
        
        private CommandResponse GetFirmwareVersion ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.FirmwareVersion ) ;
            viewModelData.JBoxFirmwareVersion = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetLc1Trim ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.Lc1Trim ) ;
            viewModelData.Lc1Trim = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetLc2Trim ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.Lc2Trim ) ;
            viewModelData.Lc2Trim = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetOverloadStatus ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.OverloadStatus ) ;
            viewModelData.OverloadStatus = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetPowerSupplyStatus ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.PowerSupplyStatus ) ;
            viewModelData.PowerSupplyStatus = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetPowerSupplyVoltage ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.PowerSupplyVoltage ) ;
            viewModelData.PowerSupplyVoltage = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetUnderloadStatus ( DiagnosticViewModelData viewModelData )
        {
            CommandResponse response = GetCommandValueResponse ( CommandType.UnderloadStatus ) ;
            viewModelData.UnderloadStatus = response.ProcessedResponse ;
            return response ;
        }

        private CommandResponse GetZeroChange ( DiagnosticViewModelData viewModelData )
        {
            // if the jboxO is not notifying us that zero change is supported, it currently gives an error
            // for the proper command.  This will gracefully handle it without displaying an error to the 
            // user.
            CommandResponse response = GetCommandValueResponse ( CommandType.ZeroChange ) ;
            if ( false == response.IsValid )
            {
                // Only an invalid reply whose text is exactly ?? or null/blank is rewritten to a
                // valid Not Supported. Any other invalid text stays invalid and makes the whole
                // run return an error.
                if ( "??".Equals ( response.ProcessedResponse ) ||
                     string.IsNullOrWhiteSpace ( response.ProcessedResponse ) ) // Explicitly wanting to check null or blank
                {
                    response.IsValid = true ;
                    response.ProcessedResponse = "Not Supported" ;
                }
            }

            viewModelData.ZeroChange = response.ProcessedResponse ;
            return response ;
        }

        /// <summary>
        /// Used only by ClearDiagnosticFlags; any other CommandResponseType counts as not cleared.
        /// </summary>
        private static bool IsResponseTypeAcceptable ( CommandResponseType responseType )
        {
            return CommandResponseType.Ok == responseType ||
                   CommandResponseType.Data == responseType ;
        }
    }
}
