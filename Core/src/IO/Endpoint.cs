using Core.IO.Drivers;

namespace Core.IO
{
   /// <summary>
   /// Receives command requests and executes the request.
   /// </summary>
   
   public class Endpoint : IEndpoint
   {
      #region FIELDS

      /// <summary>
      /// Holds the device driver object.
      /// </summary>
      
      private readonly IDeviceDriver m_deviceDriver;

      /// <summary>
      /// Holds the command response evaluator object.
      /// </summary>
      
      private readonly ICommandResponseEvaluator m_commandResponseEvaluator;

      /// <summary>
      /// Holds the indicator communications adapter object.
      /// </summary>
      
      private IIndicatorCommunicationsAdapter m_indicatorCommunicationsAdapter;

      #endregion

      #region CONSTRUCTORS

      /// <summary>
      /// Pipeline for one request: the driver encodes it, the adapter talks to the scale, the
      /// driver decodes the reply, and the evaluator classifies it.
      /// </summary>
      public Endpoint(IIndicatorCommunicationsAdapter indicatorCommunicationsAdapter,
         IDeviceDriver deviceDriver, ICommandResponseEvaluator commandResponseEvaluator)
      {
         m_indicatorCommunicationsAdapter = indicatorCommunicationsAdapter;
         m_deviceDriver = deviceDriver;
         m_commandResponseEvaluator = commandResponseEvaluator;
      }

      #endregion

      #region METHODS

      /// <summary>
      /// Disposes the object.
      /// </summary>
      
      public void Dispose()
      {
         // Only the adapter is disposed here; the driver and evaluator are passed in and are left
         // as they are.
         if (m_indicatorCommunicationsAdapter != null)
         {
            m_indicatorCommunicationsAdapter.Dispose();
            m_indicatorCommunicationsAdapter = null;
         }
      }

      /// <summary>
      /// Processes the command;
      /// 1.) Prepares the device driver command string with parameters if needed.
      /// </summary>
      
      public CommandResponse ProcessRequest(CommandRequest commandRequest)
      {
         //1.) Prepare special device driver commands and data.
         commandRequest = m_deviceDriver.ProcessRequest(commandRequest);

         //2.) Send data to the indicator and wait for response.

         var response = m_indicatorCommunicationsAdapter.ProcessRequest(commandRequest);
         
         //3.) Process response into unprocessed and processed responses.
         
         response = m_deviceDriver.ProcessResponse(response);
         
         //4.) Process response and determine the specific response type
         // returned from the device.
         
         response = m_commandResponseEvaluator.ProcessResponse(response);
         // The evaluator throws on a null response, so the driver's ProcessResponse must always
         // return an object.
         return response;
      }

      #endregion
   }
}
