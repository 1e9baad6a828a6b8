/*
 * Stores per-user settings as named values under one fixed key in the current user's registry
 * hive, and adds or removes a shell context-menu verb under a class key in the classes root. Every
 * settings accessor gets its key from GetRegKey, which opens it writable and creates it when
 * absent, and closes it after a single read or write, so no handle is kept between calls. The int,
 * ulong and string writers share SaveValue, whose failure path shows an error box, runs a cleanup
 * call and ends the process. Registering the verb first checks for its command subkey, clears any
 * partial entry, then writes the label, icon and command. FixDPI sets a per-executable flag under
 * a feature-control key.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace DD.classes {
    public class RegistryHelper {

        const string SettingsPath = @"Software\RalleRen\Disk Drill\Settings";
        const string RecycleBinPath = @"CLSID\{645FF040-5081-101B-9F08-00AA002F954E}\shell\DiskDrillUndelete";
        const string Feature96DpiPixelPath = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_96DPI_PIXEL";

        public static Microsoft.Win32.RegistryKey GetDefaultSettingsRegKey() {
            return GetRegKey(SettingsPath);
        }

        /// <summary>
        /// Opens the key under HKEY_CURRENT_USER with write access; when OpenSubKey returns null
        /// because the key doesn't exist, CreateSubKey makes it along with any missing parent keys.
        /// The caller owns the returned key and must close it.
        /// </summary>
        public static Microsoft.Win32.RegistryKey GetRegKey(string keyName) {
            RegistryKey regkey = Registry.CurrentUser.OpenSubKey(keyName, true);

            if (regkey == null )
                regkey = Registry.CurrentUser.CreateSubKey(keyName); ;

            return regkey;
        }

        /// <summary>
        /// SetValue without a kind stores an int as a DWORD and other non-string values as text, so
        /// SaveLongValue(5000000000) writes the string "5000000000", which GetLongValue parses
        /// back.
        /// </summary>
        static void SaveValue(object value, string name) {
            try {
                RegistryKey regkey = GetRegKey(SettingsPath);
                if (regkey != null) {
                    regkey.SetValue(name, value);
                    regkey.Close();
                }
            }
            catch (Exception ex) {
                Console.WriteLine("Saving to registry:" + name);
                Console.WriteLine("Error: " + ex.Message);
                MessageBox.Show(Resources.Strings.Default_aspx.msg3503, Resources.Strings.Default_aspx.msg3502, MessageBoxButton.OK, MessageBoxImage.Error);
                DDCore.DisksEnumerator.cleanUp();
                Environment.Exit(0);
            }

        }

        public static void SaveIntValue(int value, string name) {
            SaveValue(value, name);

        }

        /// <summary>
        /// The name is checked first because RegistryKey.DeleteValue(name) throws when the value is
        /// absent, so deleting a missing setting does nothing.
        /// </summary>
        public static void DeleteValue(string name) {
            RegistryKey regkey = GetRegKey(SettingsPath);
            if (regkey != null) {
                if (regkey.GetValueNames().Contains(name))
                    regkey.DeleteValue(name);
                regkey.Close();
            }
        }

        public static int GetIntValue(string name, int defaultvalue = 0) {
            RegistryKey regkey = GetRegKey(SettingsPath);
            if (regkey != null) {
                // GetValue returns defaultvalue when the name is missing; the cast requires the
                // stored value to be a DWORD, and a value stored as text throws
                // InvalidCastException here.
                int value = (int)regkey.GetValue(name, defaultvalue);
                regkey.Close();
                return value;
            }
            return defaultvalue;
        }


        public static void SaveLongValue(ulong value, string name) {
            SaveValue(value, name);

        }

        public static ulong GetLongValue(string name, ulong defaultvalue) {
            RegistryKey regkey = GetRegKey(SettingsPath);
            if (regkey != null) {
                ulong value = 0;
                object rawValue = null;
                try {
                    // Convert.ToUInt64 accepts both the text written by SaveLongValue and numeric
                    // kinds. Unparseable, negative or too-large values throw, and the catch
                    // returns defaultvalue, e.g. "-1" gives an OverflowException and the default.
                    rawValue = regkey.GetValue(name, defaultvalue);
                    value = Convert.ToUInt64(rawValue);
                }
                catch (Exception e) {
                    Console.WriteLine("GetLongValue - " + rawValue.ToString());
                    Console.WriteLine(name + " exception:");
                    Console.WriteLine(e.Message);
                    value = defaultvalue;
                }


                regkey.Close();
                return value;
            }
            return defaultvalue;
        }


        public static void SaveStringValue(string value, string name) {
            SaveValue(value, name);
        }

        /// <summary>
        /// Uses the same open-or-create steps as GetRegKey but on a caller-given path, so text can
        /// be read from keys other than the settings key; Convert.ToString turns other kinds into
        /// text, e.g. DWORD 7 becomes "7".
        /// </summary>
        public static string GetStringValue(string keyName, string name, string defaultvalue) {
            RegistryKey regkey = Registry.CurrentUser.OpenSubKey(keyName, true);

            if (regkey == null)
                regkey = Registry.CurrentUser.CreateSubKey(keyName); ;

            if (regkey != null) {
                string value = Convert.ToString(regkey.GetValue(name, defaultvalue));
                regkey.Close();
                return value;
            }

            return defaultvalue;
        }

        public static string GetStringValue(string name, string defaultvalue) {
            RegistryKey regkey = GetRegKey(SettingsPath);
            if (regkey != null) {
                string value = Convert.ToString(regkey.GetValue(name, defaultvalue));
                regkey.Close();
                return value;
            }
            return defaultvalue;
        }

        public static void SaveMultyStringValue(List<string> value, string name) {
            RegistryKey regkey = GetRegKey(SettingsPath);
            if (regkey != null) {
                // The kind is given explicitly so the list is stored as REG_MULTI_SZ, which
                // GetMultyStringValue reads back in the same order.
                regkey.SetValue(name, value.ToArray(), RegistryValueKind.MultiString);
                regkey.Close();
            }
        }

        public static List<string> GetMultyStringValue(string name) {
            RegistryKey regkey = GetRegKey(SettingsPath);
            List<string> list = new List<string>();
            // A missing value gives null and an empty list; a REG_MULTI_SZ read returns a string
            // array, which is copied item by item.
            var rawValue = (Array)regkey.GetValue(name, null);

            if (rawValue != null) {
                foreach (string i in rawValue) {
                    list.Add(i);
                }
            }
            regkey.Close();

            return list;
        }


        public static void UpdateRecycleBinString() {
            // CreateSubKey opens the verb key or makes it; the label is rewritten only when it
            // differs from the current resource string, e.g. after the UI language changes.
            RegistryKey setting = Registry.ClassesRoot.CreateSubKey(RecycleBinPath, true);
            if (setting != null) {
                if (setting.GetValue("MUIVerb", Resources.Strings.Default_aspx.msg3491).ToString() != Resources.Strings.Default_aspx.msg3491) {
                    setting.SetValue("MUIVerb", Resources.Strings.Default_aspx.msg3491);
                }
                setting.Close();
            }
        }


        public static void RegisterRecycleBinExtension() {
            // Registration counts as done when the command subkey exists. Otherwise any leftover
            // verb key is deleted first, so the values are written into a newly created key.
            if (IsRegisteredRecycleBinExtension())
                return;
            try {
                UnRegisterRecycleBinExtension();

                RegistryKey setting = Registry.ClassesRoot.CreateSubKey(RecycleBinPath, true);
                if (setting != null) {
                    string filename = Process.GetCurrentProcess().MainModule.FileName;
                    setting.SetValue("MUIVerb", Resources.Strings.Default_aspx.msg3491);
                    setting.SetValue("Icon", filename);
                    RegistryKey commandkey = setting.CreateSubKey("command", true);
                    if (commandkey != null) {
                        // A null name sets the key's default value, which is the command line the
                        // shell runs: the executable's quoted full path with no arguments.
                        commandkey.SetValue(null, "\"" + filename + "\"");
                        commandkey.Close();
                    } 
                    else {
                        // Without a command subkey the verb key is removed again, so
                        // IsRegisteredRecycleBinExtension never sees a half-written entry.
                        UnRegisterRecycleBinExtension();
                    }

                    setting.Close();
                }
            }
            catch (Exception e) {
                // Exceptions here, such as lacking the rights to write HKEY_CLASSES_ROOT, are only
                // logged.
                Console.WriteLine("exception by RegisterRecycleBinExtension: " + e.Message);
            }
        }


        public static bool IsRegisteredRecycleBinExtension() {
            try {
                // Only the command subkey is checked; a verb key without one reads as not
                // registered.
                RegistryKey setting = Registry.ClassesRoot.OpenSubKey(RecycleBinPath + "\\command", true);
                if (setting != null) {
                    setting.Close();
                    return true;
                }
            }
            catch (Exception e) {
                Console.WriteLine("exception by open Registry ClassesRoot: " + e.Message);
            }

            return false;
        }

        public static void UnRegisterRecycleBinExtension() {
            // The child goes first because DeleteSubKey fails on a key that still has subkeys;
            // passing false makes a missing key a no-op.
            Registry.ClassesRoot.DeleteSubKey(RecycleBinPath + "\\command", false);
            Registry.ClassesRoot.DeleteSubKey(RecycleBinPath, false);
        }



        public static void FixDPI() {
            // https://learn.microsoft.com/en-us/archive/blogs/wpfsdk/wpf-graphics-rendering-improvements-for-net-4-5-using-feature_96dpi_pixel

            try {
                // The flag is a value named after the executable. A missing or zero value becomes
                // DWORD 1 and any other value is left unchanged; the int cast requires a DWORD,
                // and all exceptions are swallowed so the caller continues either way.
                RegistryKey regkey = RegistryHelper.GetRegKey(Feature96DpiPixelPath);
                if (regkey != null) {
                    object value = regkey.GetValue("DD.exe");

                    if (value == null || (int)value == 0) {
                        regkey.SetValue("DD.exe", 1);
                    }

                    regkey.Close();
                }

            }
            catch (Exception) {

            }

        }



    }
}
