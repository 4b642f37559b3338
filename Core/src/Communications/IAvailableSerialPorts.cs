using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Communications
{
    /// <summary>
    /// Lists the serial ports present on the system.
    /// </summary>
    public interface IAvailableSerialPorts
    {
        /// <summary>
        /// Gets all the system devices for a given interface class resource path.
        /// </summary>
        Task<IEnumerable<string>> GetAsync();
    }
}
