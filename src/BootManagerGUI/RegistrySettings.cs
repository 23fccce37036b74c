/*
 * Stores boolean options as DWORD values under one current-user registry key, falling back to a
 * caller's default on reads when nothing is stored.
 */
using System;
using Microsoft.Win32;

namespace BootManagerGUI
{
    // Keeps the program's options under the current user's registry key
    internal static class RegistrySettings
    {
        // The program's key under HKEY_CURRENT_USER
        private const string KeyName = "Software\\BootManagerGUI";

        public static bool GetBoolean(string name, bool defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                if (key == null)
                {
                    return defaultValue;
                }
                // Convert.ToBoolean maps a stored 0 to false and any other number to true; an
                // absent value yields defaultValue.
                return Convert.ToBoolean(key.GetValue(name, defaultValue));
            }
        }

        public static void SetBoolean(string name, bool value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
