/*
 * Fetches the capacity count-by value through the command dispatcher and rewrites its
 * pipe-separated reply as display text. GetAsync passes the raw reply to TryParse. When parsing
 * fails, it marks the response invalid and empties ProcessedResponse, so callers only need to
 * check IsValid.
 */
using Core.Common;
using Core.IO;
using Core.Model;
using System.Threading.Tasks;

namespace Core.Services.Indicator
{
    public class CapacityCountBy : ICapacityCountBy
    {
        private readonly ICommandDispatcher m_commandDispatcher;

        public CapacityCountBy(ICommandDispatcher commandDispatcher)
        {
            m_commandDispatcher = commandDispatcher;
        }

        public async Task<CommandResponse> GetAsync()
        {
            var commandResponse = await m_commandDispatcher.RequestValueAsync(CommandType.CapacityCountBy).ConfigureAwait(false);
            if (commandResponse.IsValid)
            {
                if (TryParse(commandResponse.ProcessedResponse, out var parsedValue))
                {
                    commandResponse.ProcessedResponse = parsedValue;
                }
                else
                {
                    commandResponse.IsValid = false;
                    commandResponse.ProcessedResponse = @"";
                }
            }

            return commandResponse;
        }

        /// <summary>
        /// Expects exactly three fields in the order counter|multiplier|units and repeats the units
        /// after both numbers, so "10|2|kg" becomes "10 kg x 2 kg". Null, empty or any other field
        /// count, such as "10|2", returns false with an empty string.
        /// </summary>
        private static bool TryParse(string data, out string capacityCountBy)
        {
            if (string.IsNullOrEmpty(data))
            {
                capacityCountBy = @"";
                return false;
            }

            string[] temp = data.Split('|');
            if (temp.Length != 3)
            {
                capacityCountBy = @"";
                return false;
            }

            var counter = temp[0];
            var multiplier = temp[1];
            var units = temp[2];
            capacityCountBy = counter + @" " + units + @" x " + multiplier + @" " + units;
            return true;
        }
    }
}
