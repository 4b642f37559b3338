namespace Core.Services.Edp {

    using Core.Model.Edp;

    /// <summary>
    /// Returns an error message when the request is rejected; otherwise the parsed request.
    /// </summary>
    public interface IEdpCommandParser {

        (string errorMessage, IEdpCommandRequest edpCommandRequest) Parse(string userRequest);
    }
}
