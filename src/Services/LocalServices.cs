/*
 * Persists objects in the application's isolated storage settings as byte arrays produced by
 * SilverlightSerializer, keyed by string.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Serialization;


namespace BingleMaps.Services
{
    public class LocalServices
    {
        public static void SaveLocalSetting(string key, object value)
        {
            // A null value deletes the key rather than storing null.
            if (value == null)
            {
                IsolatedStorageSettings.ApplicationSettings.Remove(key);
                return;
            }

            // Serialization or storage failures are swallowed, and any earlier value for the key
            // is left in place.
            try
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains(key))
                    IsolatedStorageSettings.ApplicationSettings[key] = SilverlightSerializer.Serialize(value);
                else
                    IsolatedStorageSettings.ApplicationSettings.Add(key, SilverlightSerializer.Serialize(value));
            }
            catch { }
        }

        public static object LoadLocalSetting(string key)
        {
            if (!IsolatedStorageSettings.ApplicationSettings.Contains(key))
                return null;
            
            var v = IsolatedStorageSettings.ApplicationSettings[key];
            // A missing key, a value not stored as bytes, or bytes that fail to deserialize all
            // yield null, which cannot be told apart from a removed key.
            if (!(v is byte[]))
                return null;

            try
            {
                return SilverlightSerializer.Deserialize((byte[]) v);
            }
            catch { return null; }
        }

        public static void ClearLocalSettings()
        {
            IsolatedStorageSettings.ApplicationSettings.Clear();
        }

        public static bool HasLocalData
        {
            // Counts every key in the settings, not only the ones written here.
            get { return IsolatedStorageSettings.ApplicationSettings.Count > 0; }
        }
    }
}
