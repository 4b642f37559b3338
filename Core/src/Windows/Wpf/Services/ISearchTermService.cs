/*
 * Keeps a list of search terms that callers can add to, and loads or saves it per topic.
 */
namespace Core.Windows.Wpf.Services {

    using System.Collections.Generic;

    public interface ISearchTermService {

        IList<string> Terms { get; }

        void AddTerm(string searchTerm);

        void Load(string topic);

        void Save(string topic);
    }
}
