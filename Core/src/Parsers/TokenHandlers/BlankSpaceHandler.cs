/*
 * Consumes a field of configurable width and only checks that it is non-empty; nothing is written
 * to the snapshot.
 */
namespace Core.Parsers.TokenHandlers
{
    public class BlankSpaceHandler<T> : ITokenHandler<T>
    {
        private readonly int m_messageLength;

        public BlankSpaceHandler(int messageLength)
        {
            m_messageLength = messageLength;
        }

        public bool Handle(string message, T commandSnapshot)
        {
            return !string.IsNullOrEmpty(message);
        }

        public int RequiredMessageLength()
        {
            return m_messageLength;
        }
    }
}
