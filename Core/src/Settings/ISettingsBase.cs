/*
 * A settings object with validity from IIsValid, defaults, and Load and Save methods that return a
 * bool.
 */
namespace Core.Settings {

    using EVTADOR.Data.Entities.Base;

    public interface ISettingsBase : IIsValid {

        bool Load();

        void LoadDefaults();

        bool Save();
    }
}
