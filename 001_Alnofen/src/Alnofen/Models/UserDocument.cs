/*
 * Pairs a download time with document IDs and users of any type T. Both lists start empty, so
 * callers can add to them without null checks.
 */
using System;
using System.Collections.Generic;

namespace Alnofen.Models
{
    public class UserDocument<T>
    {
        public UserDocument()
        {
            DocumentIds = new List<string>();
            LimitedUsers = new List<T>();
        }

        public DateTimeOffset DownloadTime { get; set; }

        public List<string> DocumentIds { get; set; }

        public List<T> LimitedUsers { get; set; }
    }
}
