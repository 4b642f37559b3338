namespace Core.Services.Indicator {

    using System.Threading.Tasks;

    using Core.IO;

    /// <summary>
    ///     Fetches the capacity count by <br />
    ///     <c>CC or CV[n]</c>
    /// </summary>

    public interface ICapacityCountBy {

        /// <summary>
        /// Sends the capacity count-by query and returns the indicator's response.
        /// </summary>
        Task<CommandResponse> GetAsync();

    }
}
