namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    using Microsoft.Win32;

    public static class RegistryUtils
    {
        /// <summary>
        /// Reads from the 64-bit view of the hive; default(T) where the key or value is absent.
        /// </summary>
        public static T ReadValue<T>(RegistryHive hive, string subKey, string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(subKey))
            {
                var value = key?.GetValue(valueName);
                return value == null ? default(T) : (T) value;
            }
        }
    }
}
