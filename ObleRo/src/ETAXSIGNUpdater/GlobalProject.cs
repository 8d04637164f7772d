using Microsoft.Win32;

namespace ETAXSIGNUpdater
{
    /// <summary>
    /// The registry values that the program and its updater share: the installed version's date,
    /// the date of the downloaded update and whether it was launched (HKLM\SOFTWARE\ECUSVAR).
    /// </summary>
    public static class GlobalProject
    {
        public const RegistryHive Reg_Key_LocalMachine = RegistryHive.LocalMachine;
        public const string Reg_Key_ECUSVAR = "ECUSVAR";

        public static void RegWriteRegistry(RegistryHive hive, string key, string name, string value)
        {
            new TSD.Util.clsMyApp().RegWriteRegistry(hive, key, name, value);
        }

        /// <summary>
        /// The value as text, or "" when the key or the value is not there.
        /// </summary>
        public static string RegReadRegistry(RegistryHive hive, string key, string name)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey k = baseKey.OpenSubKey(@"SOFTWARE\" + key))
            {
                object value = k == null ? null : k.GetValue(name);
                return value == null ? "" : value.ToString();
            }
        }
    }
}
