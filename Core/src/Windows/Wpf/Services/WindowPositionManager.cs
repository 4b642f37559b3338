/*
 * Sets each registered window's position and size from a JSON file of bounds keyed by the window
 * type's full name, and writes the window's bounds back when it closes. All windows of one type
 * share one entry, so the one closed last wins.
 */
namespace Core.Windows.Wpf.Services {

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using Newtonsoft.Json;

    /// <summary>
    /// Restores each registered window to where it was last closed, kept per window type in a file
    /// under the user's local application data.
    /// </summary>
    public class WindowPositionManager : IWindowPositionManager {

        private readonly string m_path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WindowPositions.json");

        public void RegisterForm(Window window) {
            var key = window.GetType().FullName;
            var positions = Load();
            // An entry whose bounds are empty is skipped, so the window opens where its own
            // settings put it.
            if (positions.TryGetValue(key, out var rect) && !rect.IsEmpty) {
                // Manual makes WPF use Left and Top, which other startup locations such as
                // CenterScreen would override.
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = rect.Left;
                window.Top = rect.Top;
                window.Width = rect.Width;
                window.Height = rect.Height;
            }

            window.Closing += (sender, args) => {
                // Rereads the file at close, not the copy read at registration, so entries that
                // other windows wrote in the meantime are kept.
                var latest = Load();
                // RestoreBounds holds the normal-state bounds, so a window closed while maximized
                // or minimized reopens at its normal size.
                latest[key] = window.RestoreBounds;
                File.WriteAllText(m_path, JsonConvert.SerializeObject(latest));
            };
        }

        private Dictionary<string, Rect> Load() {
            try {
                return File.Exists(m_path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Rect>>(File.ReadAllText(m_path))
                    : new Dictionary<string, Rect>();
            }
            catch (JsonException) {
                // A file that is not valid JSON counts as empty, and the next window that closes
                // overwrites it.
                return new Dictionary<string, Rect>();
            }
        }
    }
}
