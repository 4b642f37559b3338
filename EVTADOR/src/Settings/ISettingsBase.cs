/*
 * Settings that load, reporting success, reset to defaults, save and report their validity.
 */
using EVTADOR.Data.Entities.Base;

namespace EVTADOR.Settings
{
	public interface ISettingsBase : IIsValid
	{
		bool Load();
		void LoadDefaults();
		bool Save();
	}
}
