using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Alnofen.Models
{
    /// <summary>
    /// Online users class
    /// </summary>
    public class OnlineUsers
    {
        /// <summary>
        /// The constructor does not create AllUsers, so it stays null until it is assigned.
        /// </summary>
        public OnlineUsers()
        {
        }

        /// <summary>
        /// Users that are online
        /// </summary>
        public List<Users> AllUsers { get; set; }

        public DateTime LoggedDate { get; set; }
    }
}
