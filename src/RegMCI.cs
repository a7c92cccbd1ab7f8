/*
 * Reads and writes named string values under one fixed per-user registry key.
 */
using Microsoft.Win32;

namespace MCI
{
    /// <summary>
    /// This user's registry values for MCI, under HKEY_CURRENT_USER\Software\MCI.
    /// </summary>
    public class RegMCI
    {
        private const string sKey = @"Software\MCI";

        public string GetString(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(sKey))
            {
                // With no key yet, or a value that isn't a string, the result is null; SetString
                // creates the key when it is missing.
                if (key == null) return null;
                return key.GetValue(name) as string;
            }
        }

        public void SetString(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(sKey))
            {
                key.SetValue(name, value);
            }
        }
    }
}
