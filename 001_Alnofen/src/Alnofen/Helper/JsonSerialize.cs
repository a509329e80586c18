using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace Alnofen.Helper
{
    /// <summary>
    /// Newtonsoft.Json helpers, plus a list of strings persisted in Preferences under the key
    /// "SavedList".
    /// </summary>
    public static class JsonSerialize
    {
        /// <summary>
        /// deletes saved list with the key SavedList
        /// </summary>
        public static void DeleteSavedList()
        {
            Preferences.Remove("SavedList");
        }
        /// <summary>
        /// the list saved in the preferences
        /// </summary>
        public static List<string> SavedList
        {
            // Each read deserializes a fresh list, so changing the returned list does not save it.
            // Assign SavedList again to persist the change.
            get
            {
                if (Preferences.ContainsKey("SavedList"))
                {
                    var list = Deserialize<List<string>>(Preferences.Get("SavedList", ""));
                    // Stored JSON text "null" deserializes to null, which is turned into an empty
                    // list here.
                    return list ?? new List<string>();
                }
                else
                {
                    return new List<string>();
                }
            }
            // Assigning null stores the text "null", which the getter reads back as an empty list.
            set
            {
                var json = Serialize(value);
                Preferences.Set("SavedList", json);
            }
        }
        /// <summary>
        /// deserializes the json
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serializedObject"></param>
        /// <returns>deserialized object</returns>
        public static T Deserialize<T>(string serializedObject)
        {
            return JsonConvert.DeserializeObject<T>(serializedObject);
        }
        /// <summary>
        /// deserializes the json with type names
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serializedObject"></param>
        /// <returns>deserialized object</returns>
        public static T DeserializeInterface<T>(string serializedObject)
        {

            // Expects the $type entries written by SerializeInterface, so the two methods must be
            // used as a pair.
            return JsonConvert.DeserializeObject<T>(serializedObject, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            });
        }
        /// <summary>
        /// serializes the object to strings
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="input"></param>
        /// <returns>json serialization</returns>
        public static string Serialize<T>(this T input)
        {
            // Declared as an extension on every type, so any value can call .Serialize().
            return JsonConvert.SerializeObject(input);
        }
        /// <summary>
        /// serializes the object with type names
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectToSerialize"></param>
        /// <returns>indented json with type names</returns>
        public static string SerializeInterface<T>(T objectToSerialize)
        {
            // Writes indented JSON with $type entries, so DeserializeInterface can restore the
            // concrete types behind interface-typed members.
            return JsonConvert.SerializeObject(objectToSerialize, Formatting.Indented, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            });
        }
    }
}
