/*
 * Keeps one list of search terms, newest first, that Load fills from the chosen topic's text file
 * and Save writes back to it, one term a line. Load replaces the list, so terms added before a
 * Load are lost unless they were saved first.
 */
namespace Core.Windows.Wpf.Services {

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Search terms kept per topic, one term a line in a file under the user's local application
    /// data.
    /// </summary>
    public class SearchTermService : ISearchTermService {

        public IList<string> Terms { get; private set; } = new List<string>();

        public void AddTerm(string searchTerm) {
            // Blank terms and terms already in the list are ignored. After AddTerm("a") and then
            // AddTerm("b") the list is ["b", "a"], and adding "a" again leaves it unchanged rather
            // than moving it to the front.
            if (!string.IsNullOrWhiteSpace(searchTerm) && !Terms.Contains(searchTerm)) {
                Terms.Insert(0, searchTerm);
            }
        }

        public void Load(string topic) {
            var path = GetPath(topic);
            // A topic with no file yet gives an empty list.
            Terms = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        public void Save(string topic) {
            var path = GetPath(topic);
            // Creates the SearchTerms folder on the first save, since WriteAllLines does not
            // create missing folders.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, Terms);
        }

        private static string GetPath(string topic) {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "SearchTerms", topic + ".txt");
        }
    }
}
