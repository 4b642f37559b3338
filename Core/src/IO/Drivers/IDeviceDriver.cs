/*
 * Turns an EDP command request into a string with a CommandRequest. Requests and responses then
 * pass through its process methods.
 */
using Core.Model.Edp;

namespace Core.IO.Drivers
{
    public interface IDeviceDriver
    {
         (string, CommandRequest) CreateRequest(IEdpCommandRequest edpCommandRequest);

         CommandRequest ProcessRequest(CommandRequest commandRequest);
         CommandResponse ProcessResponse(CommandResponse commandResponse);
    }
}
