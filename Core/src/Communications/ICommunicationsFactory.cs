/*
 * Builds the indicator communications object that logs its traffic to the given stream.
 */
using System.IO;

namespace Core.Communications
{
    public interface ICommunicationsFactory
    {
        IIndicatorCommunications GetCommunications(StreamWriter commLogStream);
    }
}
