/*
 * Stores named ID strings for the current user in the registry. Each name is a string value under
 * the IDs subkey, and the main key holds a CurrentID value naming the selected entry. SaveId and
 * SetCurrentId expect their keys to exist already, so callers check or create the IDs subkey
 * first. Creating it also moves a legacy single vOTP value into an entry called Default and
 * selects it. Readers treat a missing key and an empty string alike, as no entry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace prileno.vSAL.vOTPRegistry
{
    public class Settings
    {
        /// <summary>
        /// Root key under HKEY_CURRENT_USER. It holds CurrentID and, in the legacy layout, the vOTP
        /// value.
        /// </summary>
        public const string VOTP_KEY = @"Software\prileno\vOTP";
        /// <summary>
        /// Subkey of VOTP_KEY where each value name is an ID name and its data is the ID string.
        /// </summary>
        public const string IDS_KEY = @"Software\prileno\vOTP\IDs";

        /// <summary>
        /// Returns true if the IDs subkey exists. When it is missing and createKey is set, this
        /// creates it, then returns whether a legacy value was found and migrated. On a fresh
        /// install it therefore returns false even though the key now exists.
        /// </summary>
        public static bool DoesIdsKeyExist(bool createKey)
        {
            RegistryKey idsKey = Registry.CurrentUser.OpenSubKey(IDS_KEY);
            if (idsKey == null)
            {
                if (createKey == true)
                {
                    CreateIdsKey();

                    if (DoesOldIdExist(true) == true)
                        return true;
                    else
                        return false;
                }

                return false;
            }

            idsKey.Close();
            return true;
        }

        public static void CreateIdsKey()
        {
            Registry.CurrentUser.CreateSubKey(IDS_KEY).Close();
        }

        /// <summary>
        /// Reports whether VOTP_KEY holds a non-empty legacy vOTP value. With migrate set, it
        /// copies that value into IDs as Default and selects Default. It then deletes the legacy
        /// value, so a later call returns false. The write needs the IDs subkey, which
        /// DoesIdsKeyExist creates before calling this.
        /// </summary>
        public static bool DoesOldIdExist(bool migrate)
        {
            RegistryKey mainKey = Registry.CurrentUser.OpenSubKey(VOTP_KEY, true);
            if (mainKey != null)
            {
                string currentId = GetOldId();
                if (currentId != string.Empty)
                {
                    if (migrate == true)
                    {
                        SaveId("Default", currentId);
                        SetCurrentId("Default");

                        mainKey.DeleteValue("vOTP");
                    }

                    mainKey.Close();
                    return true;
                }

                mainKey.Close();
            }

            return false;
        }

        /// <summary>
        /// Returns the legacy vOTP value, or an empty string if the key or value is missing.
        /// </summary>
        public static string GetOldId()
        {
            string id = string.Empty;

            RegistryKey mainKey = Registry.CurrentUser.OpenSubKey(VOTP_KEY, true);
            if (mainKey != null)
            {
                id = (string)mainKey.GetValue("vOTP", string.Empty);
            }

            return id;
        }

        /// <summary>
        /// Renames or replaces an entry: a non-empty oldName is removed first, then newName is
        /// written and, if makeDefault is set, selected. An empty oldName just adds or overwrites
        /// newName.
        /// </summary>
        public static void SaveId(string oldName, string newName, string value, bool makeDefault)
        {
            if (oldName != string.Empty)
            {
                RegistryKey idsKey = Registry.CurrentUser.OpenSubKey(IDS_KEY, true);
                // DeleteValue throws if oldName is not present under IDs.
                idsKey.DeleteValue(oldName);
                idsKey.Close();
            }

            SaveId(newName, value);
            if (makeDefault == true)
            {
                SetCurrentId(newName);
            }
        }

        public static void SaveId(string oldName, string newName, string value)
        {
            SaveId(oldName, newName, value, false);
        }

        /// <summary>
        /// Writes or overwrites one entry as a string value.
        /// </summary>
        public static void SaveId(string name, string value)
        {
            RegistryKey idsKey = Registry.CurrentUser.OpenSubKey(IDS_KEY, true);
            idsKey.SetValue(name, value, RegistryValueKind.String);
            idsKey.Close();
        }

        /// <summary>
        /// Returns the selected name, or an empty string when the key or the CurrentID value is
        /// missing.
        /// </summary>
        public static string GetCurrentId()
        {
            RegistryKey mainKey = Registry.CurrentUser.OpenSubKey(VOTP_KEY);
            if (mainKey != null)
            {
                string currentId = (string)mainKey.GetValue("CurrentID", string.Empty);
                mainKey.Close();
                if (currentId != string.Empty)
                {
                    return currentId;
                }
            }

            return string.Empty;
        }

        public static void SetCurrentId(string name)
        {
            RegistryKey votpKey = Registry.CurrentUser.OpenSubKey(VOTP_KEY, true);
            votpKey.SetValue("CurrentID", name, RegistryValueKind.String);
        }

        /// <summary>
        /// A blank or whitespace-only name counts as existing, so a caller checking for a free name
        /// rejects it. Any other name is true only if its entry has non-empty data.
        /// </summary>
        public static bool DoesIdExist(string idName)
        {
            if (idName.Trim() == string.Empty)
                return true;

            RegistryKey idsKey = Registry.CurrentUser.OpenSubKey(IDS_KEY);
            if (idsKey != null)
            {
                string idValue = (string)idsKey.GetValue(idName, string.Empty);
                idsKey.Close();
                if (idValue != string.Empty)
                {
                    return true;
                }
            }

            return false;
        }

        public static void DeleteId(string name)
        {
            RegistryKey idsKey = Registry.CurrentUser.OpenSubKey(IDS_KEY, true);
            if (idsKey != null)
            {
                idsKey.DeleteValue(name);
                idsKey.Close();
            }
        }

        /// <summary>
        /// Builds a name-to-value map of every IDs value with non-empty data. Empty entries are
        /// skipped, and a missing key yields an empty map.
        /// </summary>
        public static Dictionary<string, string> GetIds()
        {
            Dictionary<string, string> ids = new Dictionary<string, string>();

            RegistryKey idsKey = Registry.CurrentUser.OpenSubKey(IDS_KEY);
            if (idsKey != null)
            {
                foreach (string valueName in idsKey.GetValueNames())
                {
                    string value = (string)idsKey.GetValue(valueName, string.Empty);
                    if (value != string.Empty)
                    {
                        ids.Add(valueName, value);
                    }
                }

                idsKey.Close();
            }

            return ids;
        }

        /// <summary>
        /// True when GetIds finds no non-empty entries, so entries holding empty strings count as
        /// none.
        /// </summary>
        public static bool IdsEmpty()
        {
            if (GetIds().Count <= 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the data for name, or an empty string if the key or value is missing.
        /// </summary>
        public static string GetIdValue(string name)
        {
            RegistryKey idsKey = Registry.CurrentUser.OpenSubKey(IDS_KEY);
            if (idsKey != null)
            {
                string idValue = (string)idsKey.GetValue(name, string.Empty);
                idsKey.Close();
                return idValue;
            }

            return string.Empty;
        }

        /// <summary>
        /// Empty when no entry is selected. Otherwise it looks up the selected name, which may
        /// itself give empty if that entry is gone.
        /// </summary>
        public static string GetCurrentIdValue()
        {
            string idName = GetCurrentId();
            if (idName != string.Empty)
            {
                return GetIdValue(idName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true if CurrentID names a stored entry. If not, and selectAnother is set with at
        /// least one entry, it selects Default when present, else another entry, and still returns
        /// true; otherwise it returns false. Example: CurrentID is Work and the entries are Home
        /// and Default, so Default is selected and true is returned.
        /// </summary>
        public static bool DoesCurrentIdStillExist(bool selectAnother)
        {
            bool currentIdStillExists = false;
            string currentId = GetCurrentId();

            Dictionary<string, string> ids = GetIds();

            foreach (KeyValuePair<string, string> keyPair in ids)
            {
                if (keyPair.Key == currentId)
                {
                    currentIdStillExists = true;
                    break;
                }
            }

            if (currentIdStillExists == false)
            {
                if (selectAnother && ids.Count > 0)
                {
                    if
                        (ids.ContainsKey("Default"))
                        SetCurrentId("Default");
                    else
                    {
                        // The loop takes only the first key enumerated. Dictionary order is not
                        // guaranteed, so which entry gets picked is not defined.
                        foreach (KeyValuePair<string, string> keyPair in ids)
                        {
                            SetCurrentId(keyPair.Key);
                            break;
                        }
                    }
                
                    return true;
                }

                return false;
            }

            return true;
        }
    }
}
