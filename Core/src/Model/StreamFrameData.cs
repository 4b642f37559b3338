/*
 * Holds one CommandResponse, created by the constructor so the property is not null until
 * replaced.
 */
using Core.IO;

namespace Core.Model
{
   public class StreamFrameData
   {
        #region Constructors

        public StreamFrameData()
        {
            CommandResponse = new CommandResponse();
        }

        #endregion

        #region Properties

        public CommandResponse CommandResponse { get; set; }

        #endregion
   }
}
