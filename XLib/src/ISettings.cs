/*
 * A typed key-value store. Each getter takes a default value, and each type has a matching setter.
 * Views use it for SaveInstanceState and RestoreInstanceState, and XRateThisAppDialog persists its
 * counters through it.
 */
namespace XLib
{
    public interface ISettings
    {
        bool Contains(string valueName);

        bool GetBoolean(string valueName, bool defaultValue = false);
        float GetFloat(string valueName, float defaultValue = 0.0f);
        int GetInt(string valueName, int defaultValue = 0);
        long GetLong(string valueName, long defaultValue = 0);
        string GetString(string valueName, string defaultValue = null);

        void SetBoolean(string valueName, bool newValue);
        void SetFloat(string valueName, float newValue);
        void SetInt(string valueName, int newValue);
        void SetLong(string valueName, long newValue);
        void SetString(string valueName, string newValue);
    }
}
