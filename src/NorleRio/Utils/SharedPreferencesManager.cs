/*
 * Reads and writes single values in a named Android preferences file, opened in private mode,
 * through static helpers for bool, int, long, float and string. Each getter opens the file and
 * returns the stored value or the given default; any exception is logged at debug level and the
 * default is returned instead, so a getter always produces a value. Each setter opens the file,
 * puts one key through a new editor and commits it; setters do not catch, so their failures reach
 * the caller. The private constructor keeps the class from being created outside itself.
 */
using Android.Content;
using Android.Util;
using System;

namespace NorleRio.Utils
{
    public class SharedPreferencesManager
    {
        /// <summary>
        /// Log tag used by every getter's failure message.
        /// </summary>
        private const string Tag = "NorleRio";

        #region ctor
        private SharedPreferencesManager()
        {
        }
        #endregion
    
        #region public functions
        public static bool GetGlobalPrefsBool(Context context, string nameOfPreferenceFile, string key, bool defValue)
        {
            try
            {
                ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
                // If the key holds a value of another type, GetBoolean throws a
                // ClassCastException, and the catch below turns that into defValue. The other
                // getters behave the same way.
                return preferences.GetBoolean(key, defValue);
            }
            catch(Exception e)
            {
                // Only the message and stack trace are logged; the exception is swallowed, and the
                // method falls through to return the default.
                Log.Debug(Tag, e.Message + " - " + e.StackTrace);
            }
            return defValue;
        }

        public static int GetGlobalPrefsInt(Context context, string nameOfPreferenceFile, string key, int defValue)
        {
            try
            {
                ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
                return preferences.GetInt(key, defValue);
            }
            catch(Exception e)
            {
                Log.Debug(Tag, e.Message + " - " + e.StackTrace);
            }
            return defValue;
        }
        
        public static long GetGlobalPrefsLong(Context context, string nameOfPreferenceFile, string key, long defValue)
        {
            try
            {
                ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
                return preferences.GetLong(key, defValue);
            }
            catch(Exception e)
            {
                Log.Debug(Tag, e.Message + " - " + e.StackTrace);
            }
            return defValue;
        }

        public static float GetGlobalPrefsFloat(Context context, string nameOfPreferenceFile, string key, float defValue)
        {
            try
            {
                ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
                return preferences.GetFloat(key, defValue);
            }
            catch(Exception e)
            {
                Log.Debug(Tag, e.Message + " - " + e.StackTrace);
            }
            return defValue;
        }
        
        public static string GetGlobalPrefsString(Context context, string nameOfPreferenceFile, string key, string defValue)
        {
            try
            {
                ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
                // A null default is passed straight through, so a missing key can return null.
                return preferences.GetString(key, defValue);
            }
            catch(Exception e)
            {
                Log.Debug(Tag, e.Message + " - " + e.StackTrace);
            }
            return defValue;
        }

        public static void SetGlobalPrefsBool(Context context, string nameOfPreferenceFile, string key, bool value)
        {
            // Unlike the getters there is no try/catch here, so a null context or a failed open
            // throws to the caller.
            ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutBoolean(key, value);
            // Commit writes to storage before returning; its success flag is not returned to the
            // caller.
            editor.Commit();
        }

        public static void SetGlobalPrefsInt(Context context, string nameOfPreferenceFile, string key, int value)
        {
            ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutInt(key, value);
            editor.Commit();
        }

        public static void SetGlobalPrefsLong(Context context, string nameOfPreferenceFile, string key, long value)
        {
            ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutLong(key, value);
            editor.Commit();
        }

        public static void SetGlobalPrefsFloat(Context context, string nameOfPreferenceFile, string key, float value)
        {
            ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutFloat(key, value);
            editor.Commit();
        }

        /// <summary>
        /// Each call makes its own editor and commit, so setting several keys takes one separate
        /// commit per key.
        /// </summary>
        public static void SetGlobalPrefsString(Context context, string nameOfPreferenceFile, string key, string value)
        {
            ISharedPreferences preferences = context.GetSharedPreferences(nameOfPreferenceFile, FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutString(key, value);
            editor.Commit();
        }
        #endregion
    }
}
