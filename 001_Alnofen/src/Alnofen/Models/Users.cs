/*
 * Firestore user record whose properties map to fields through FirestoreProperty names, with
 * DocumentName taken from the document ID. Equality is value-based: Equals, == and != all go
 * through Compare, which checks identity and then selected fields.
 */
using Alnofen.Helper;
using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    public class Users : IFirestoreObject
    {
        /// <summary>
        /// [Preserve] keeps this parameterless constructor from being stripped by the linker.
        /// </summary>
        [Preserve]
        public Users() { }

        /// <summary>
        /// User Name on the Firestore
        /// </summary>
        [FirestoreProperty("Username")]
        public string Username { get; set; }

        /// <summary>
        /// User message of thanks on the Firestore
        /// </summary>
        [FirestoreProperty("UserMessage")]
        public string UserMessage { get; set; }

        /// <summary>
        /// Latest Time on the Firestore Uploaded
        /// </summary>
        [FirestoreProperty("LatestTime")]
        public DateTimeOffset LatestTime { get; set; }
        
        /// <summary>
        /// Contribution 
        /// </summary>
        [FirestoreProperty("ContributionInfo")]
        public IList<PurchaseInfo> ContributionInfo { get; set; }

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
        /// ContributionInfo, UserMessage and LatestTime are not compared, so two records that
        /// differ only in those fields count as equal.
        /// </summary>
        private static bool Compare(Users lhs, Users rhs)
        {
            // Handles both the same-instance and both-null cases; for example, null == null yields
            // true here.
            if (ReferenceEquals(lhs, rhs))
                return true;
            // Exactly one side is null, so the records are unequal.
            if (lhs is null || rhs is null)
                return false;

            try
            {
                // Counts are checked first, so the loops below can index rhs without running past
                // its end. A null Likes, SearchNums or ViewNums on either side throws and is
                // caught below.
                if (lhs.DeviceId == rhs.DeviceId &&
                    lhs.DocumentName == rhs.DocumentName &&
                    lhs.Likes.Count == rhs.Likes.Count &&
                    lhs.Score == rhs.Score &&
                    lhs.ContriCoin == rhs.ContriCoin &&
                    lhs.SearchNums.Count == rhs.SearchNums.Count &&
                    lhs.ViewNums.Count == rhs.ViewNums.Count &&
                    lhs.Username == rhs.Username)
                {
                    // Likes are compared by position, so ["a","b"] against ["b","a"] is unequal.
                    for (int i = 0; i < lhs.Likes.Count; i++)
                        if (lhs.Likes[i].ToString() != rhs.Likes[i].ToString()) return false;

                    // Keys are walked from lhs only. Because the counts are already equal, finding
                    // every lhs key in rhs with the same value means both dictionaries hold the
                    // same entries.
                    List<string> lhs_keys = lhs.SearchNums.Keys.ToList();
                    for (int i = 0; i < lhs_keys.Count; i++)
                        if (!rhs.SearchNums.ContainsKey(lhs_keys[i]) || (rhs.SearchNums[lhs_keys[i]] != lhs.SearchNums[lhs_keys[i]])) return false;

                    List<string> lhs_keys2 = lhs.ViewNums.Keys.ToList();
                    for (int i = 0; i < lhs_keys2.Count; i++)
                        if (!rhs.ViewNums.ContainsKey(lhs_keys2[i]) || (rhs.ViewNums[lhs_keys2[i]] != lhs.ViewNums[lhs_keys2[i]])) return false;
                }
                else
                    return false;

                return true;
            }
            catch (Exception e)
            {
                // Any exception during comparison is passed to MyAnalytics.TrackCrash and treated
                // as unequal.
                MyAnalytics.TrackCrash(e);
                return false;
            }
        }

        public override bool Equals(object o)
        {
            if (o == null)
                return false;

            try
            {
                // A non-Users argument makes this cast throw InvalidCastException, which the catch
                // turns into false.
                Users other = (Users)o;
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
        /// Unlike Equals, this accepts null on either side and leaves the decision to Compare.
        /// </summary>
        public static bool operator ==(Users lhs, Users rhs)
        {
            return Compare(lhs, rhs);
        }

        public static bool operator !=(Users lhs, Users rhs)
        {
            return !Compare(lhs, rhs);
        }
    }
}
