using System.Threading.Tasks;

namespace Client.Services.Configuration
{
    /// <summary>
    /// Uploads a command file to the scale line by line.
    /// Sends a file to the device and reports the result.
    /// </summary>
    public interface IUploadFileEngine
    {
        Task<UploadFileResponse> UploadFileAsync(UploadFileRequest uploadFileRequest);
    }
}
