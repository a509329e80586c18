using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    /// <summary>
    /// A hymn as it is kept in the "SothoHymns" collection on the Firestore
    /// </summary>
    public class Hymn : IFirestoreObject
    {
        [Preserve]
        public Hymn() { }

        /// <summary>
        /// Hymn identifier on the Firestore ("1", "237a", ...)
        /// </summary>
        [FirestoreProperty("Identifier")]
        public string Identifier { get; set; }

        /// <summary>
        /// Hymn title on the Firestore
        /// </summary>
        [FirestoreProperty("Title")]
        public string Title { get; set; }

        /// <summary>
        /// Hymn author on the Firestore
        /// </summary>
        [FirestoreProperty("Author")]
        public string Author { get; set; }

        /// <summary>
        /// Hymn number on the Firestore
        /// </summary>
        [FirestoreProperty("Number")]
        public long Number { get; set; }

        /// <summary>
        /// Hymn verses on the Firestore
        /// </summary>
        [FirestoreProperty("Verses")]
        public List<Verse> Verses { get; set; }

        /// <summary>
        /// Number of likes on the Firestore
        /// </summary>
        [FirestoreProperty("Likes")]
        public long Likes { get; set; }

        /// <summary>
        /// Number of searches on the Firestore
        /// </summary>
        [FirestoreProperty("Searches")]
        public long Searches { get; set; }

        /// <summary>
        /// Number of views on the Firestore
        /// </summary>
        [FirestoreProperty("Views")]
        public long Views { get; set; }

        /// <summary>
        /// Latest Time the hymn was updated on the Firestore
        /// </summary>
        [FirestoreProperty("LatestTime")]
        public DateTimeOffset LatestTime { get; set; }
    }
}
