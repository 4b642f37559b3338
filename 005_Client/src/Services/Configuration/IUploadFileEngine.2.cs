using System.Threading.Tasks;

namespace Client.Services.Configuration
{
  /// <summary>
  /// Sends a file to the device and reports the result.
  /// </summary>
  public interface IUploadFileEngine
  {
    Task<UploadFileResponse> UploadFileAsync(UploadFileRequest uploadFileRequest);
  }
}
