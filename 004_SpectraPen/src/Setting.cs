using System;
using System.Data;
using Microsoft.Win32;


namespace SpectraPen
{
    /// <summary>
    /// User settings are stored as strings under the same current-user key as the serial number.
    /// CreateSubKey creates that key on the first read.
    /// </summary>
    public static class Setting
    {
        private const string SUB_KEY = "Software\\SOLRENEX\\SpectraPen";

        public static bool ReadAutoErase()
        {
            //create the key under current user
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
            string read = (string)key.GetValue("AutoErase");
            key.Close();
            // A missing value reads as null, which gives false. Stored text other than "True" or
            // "False" throws FormatException.
            return Convert.ToBoolean(read);
        }

        public static bool ReadAutoRepeate()
        {
            //create the key under current user
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
            string read = (string)key.GetValue("RepeateMemoryRead");
            key.Close();
            return Convert.ToBoolean(read);
        }

        public static int ReadAutoRepeateValue()
        {
            //create the key under current user
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
            string read = (string)key.GetValue("RepeateMemoryReadValue");
            key.Close();
            // A missing value gives 0. Text that is not an integer throws.
            return Convert.ToInt32(read);
        }

        public static void WriteAutoErase(bool value)
        {
            //create the key under current user
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
            key.SetValue("AutoErase", value.ToString());
            key.Close(); //close it
        }

        public static void WriteAutoRepeate(bool value, int repeatAfter)
        {
            //create the key under current user
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
            key.SetValue("RepeateMemoryRead", value.ToString());
            key.Close(); //close it

            // The interval is written only when repeating is enabled, so disabling it leaves the
            // previous interval stored.
            if (value)
            {
                key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
                key.SetValue("RepeateMemoryReadValue", repeatAfter.ToString());
                key.Close(); //close it
            }
        }

        public static void WriteListSeparator(char separator)
        {
            //create the key under current user
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
            // A tab is the default, so it is stored as no value: Mono's registry file would keep
            // a tab as an empty string, which ReadListSeparator cannot read.
            if (separator == '\t')
                key.DeleteValue("ListSeparator", false);
            else
                key.SetValue("ListSeparator", separator.ToString());
            key.Close(); //close it
        }

        public static char ReadListSeparator()
        {
            //create the key under current user
            RegistryKey key = Registry.CurrentUser.CreateSubKey(SUB_KEY);
            // A tab is the default when no separator has been saved.
            string read = (string)key.GetValue("ListSeparator", "\t");
            key.Close();

            // This throws unless the stored string is exactly one character long.
            return Convert.ToChar(read);
        }
    }
}
