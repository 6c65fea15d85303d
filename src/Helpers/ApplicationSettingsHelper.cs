using Windows.Storage;

namespace PerfectTube.BackgroundMusic
{
    public static class ApplicationSettingsHelper
    {
        public static object ReadResetSettingsValue(string key, object defaultValue)
        {
            var values = ApplicationData.Current.LocalSettings.Values;
            if (values.ContainsKey(key))
            {
                var value = values[key];
                values.Remove(key);
                return value;
            }
            return defaultValue;
        }

        public static void SaveSettingsValue(string key, object value)
        {
            ApplicationData.Current.LocalSettings.Values[key] = value;
        }
    }
}
