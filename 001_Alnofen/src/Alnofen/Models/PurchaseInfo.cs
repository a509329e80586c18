using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using System;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    /// <summary>
    /// This is an implementation of the Firestore
    /// </summary>
    public class PurchaseInfo : IFirestoreObject
    {
        /// <summary>
        /// This is the date of purchase
        /// </summary>
        [FirestoreProperty("PurchaseDate")]
        public DateTimeOffset PurchaseDate { get; set; }

        /// <summary>
        /// this is the message for the error
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// implements the purchase id to the document
        /// </summary>
        [FirestoreProperty("PurchaseId")]
        public string PurchaseId { get; set; }

        /// <summary>
        /// implements the contri coin amount in the document
        /// </summary>
        [FirestoreProperty("Contributions")]
        public long Contributions { get; set; }

        /// <summary>
        /// implements the purchase status to the document
        /// </summary>
        [FirestoreProperty("PurchaseStatus")]
        public bool PurchaseStatus { get; set; }

        /// <summary>
        /// implements the purchase state to the document
        /// </summary>
        [FirestoreProperty("PurchaseState")]
        public string PurchaseState { get; set; }
    }
}
