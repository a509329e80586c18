using Alnofen.Helper;
using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    /// <summary>
    /// A Firestore-mapped user record with the same mapped fields as Users, except UserMessage and
    /// ContributionInfo.
    /// </summary>
    public class TestUser : IFirestoreObject
    {
        /// <summary>
        /// User Name on the Firestore
        /// </summary>
        [FirestoreProperty("Username")]
        public string Username { get; set; }

        /// <summary>
        /// Latest Time on the Firestore Uploaded
        /// </summary>
        [FirestoreProperty("LatestTime")]
        public DateTimeOffset LatestTime { get; set; }

        /// <summary>
        /// User Score on the Firestore
        /// </summary>
        [FirestoreProperty("Score")]
        public long Score { get; set; }

        /// <summary>
        /// User Contri Coin on the Firestore
        /// </summary>
        [FirestoreProperty("ContriCoin")]
        public long ContriCoin { get; set; }

        /// <summary>
        /// DevicID on the Firestore
        /// </summary>
        [FirestoreProperty("DeviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// data to save users liked verses
        /// </summary>
        [FirestoreProperty("Likes")]
        public IList<string> Likes { get; set; }
        /// <summary>
        /// Date to save user search number
        /// </summary>
        [FirestoreProperty("SearchNums")]
        public Dictionary<string, long> SearchNums { get; set; }
        /// <summary>
        /// Data to save user view number
        /// </summary>
        [FirestoreProperty("ViewNums")]
        public Dictionary<string, long> ViewNums { get; set; }

        /// <summary>
        /// User ID on the Firestore 
        /// </summary>
        [FirestoreDocumentId]
        public string DocumentName { get; set; }

        /// <summary>
        /// [Preserve] keeps the parameterless constructor available to reflection-based Firestore
        /// mapping after linking.
        /// </summary>
        [Preserve]
        public TestUser() { }

        private static bool Compare(TestUser lhs, TestUser rhs)
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                MyAnalytics.TrackCrash(e);
                return false;
            }
        }

        /// <summary>
        /// A non-TestUser argument makes the cast throw, and the catch turns that into false.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null)
                return false;

            try
            {
                TestUser other = (TestUser)o;
                if (other == null)
                    return false;

                return Compare(this, other);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// == and != go through Compare, not reference equality. Use "is null" to test a TestUser
        /// for null.
        /// </summary>
        public static bool operator ==(TestUser lhs, TestUser rhs)
        {
            return Compare(lhs, rhs);
        }

        public static bool operator !=(TestUser lhs, TestUser rhs)
        {
            return !Compare(lhs, rhs);
        }
    }
}
