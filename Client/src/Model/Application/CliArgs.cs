/*
 * Holds command-line options; StartupUi stays null unless a UI type is set.
 */
namespace Client.Model.Application
{
    public class CliArgs
    {
        public UiType? StartupUi { get; set; }
    }
}
