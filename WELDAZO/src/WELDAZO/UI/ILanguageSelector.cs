/*
 * Sets the language from the device or by name.
 */
namespace WELDAZO.UI
{
	public interface ILanguageSelector
	{
		void SetDeviceLanguage();
		void SwitchLanguage(string language);
	}
}
