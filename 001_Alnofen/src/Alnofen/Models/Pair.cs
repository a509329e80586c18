/*
 * A Firestore-marked key/value pair; because Value is typed object, value types are boxed when
 * stored.
 */
using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    public class Pair : IFirestoreObject
    {
        public Pair() { }

        public Pair(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public object Value { get; set; }
    }
}
