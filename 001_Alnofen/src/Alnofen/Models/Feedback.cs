/*
 * Describes how a feedback message is stored as a Firestore document: each FirestoreProperty
 * attribute names the document field that its property is read from and written to.
 */
using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    /// <summary>
    /// A feedback message in the "Feedback" collection on the Firestore
    /// </summary>
    public class Feedback : IFirestoreObject
    {
        [Preserve]
        public Feedback() { }

        /// <summary>
        /// Changing one of these field-name strings cuts the property off from values in existing
        /// documents, while renaming only the property does not.
        /// </summary>
        [FirestoreProperty("Message")]
        public string Message { get; set; }

        [FirestoreProperty("MessageType")]
        public string MessageType { get; set; }

        [FirestoreProperty("ContactInfo")]
        public string ContactInfo { get; set; }

        [FirestoreProperty("AppName")]
        public string AppName { get; set; }

        [FirestoreProperty("AppVersion")]
        public string AppVersion { get; set; }

        [FirestoreProperty("DeviceInfo")]
        public string DeviceInfo { get; set; }

        [FirestoreProperty("Solved")]
        public bool Solved { get; set; }
    }
}
