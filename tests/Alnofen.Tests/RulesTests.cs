/*
 * Checks two rules directly: how SemiNumericComparer orders hymn ids, and what Users equality
 * takes into account.
 */
using System.Collections.Generic;
using Alnofen.Core.LocalData;
using Alnofen.Models;
using Xunit;

namespace Alnofen.Tests
{
    public class RulesTests
    {
        [Fact]
        public void SemiNumericComparerPutsNumbersFirstInNumericOrderThenWords()
        {
            // Plain string order would put "10" before "2". The expected result sorts the numbers
            // by value and then the words alphabetically.
            var ids = new List<string> { "Tumelo", "10", "2", "Amen", "1", "25" };
            ids.Sort(new SemiNumericComparer());
            Assert.Equal(new[] { "1", "2", "10", "25", "Amen", "Tumelo" }, ids);
        }

        [Fact]
        public void UsersWithAsManySearchesAndViewsOfOtherHymnsDiffer()
        {
            // Each user has one search and one view, each with a count of 1. The two NotEqual
            // checks require equality to compare which hymn the counts belong to, not just how
            // many there are.
            Users User(string searched, string viewed) => new Users { Likes = new List<string>(),
                SearchNums = new Dictionary<string, long> { { searched, 1 } }, ViewNums = new Dictionary<string, long> { { viewed, 1 } } };

            Assert.Equal(User("1", "2"), User("1", "2"));
            Assert.NotEqual(User("1", "2"), User("3", "2"));
            Assert.NotEqual(User("1", "2"), User("1", "3"));
        }
    }
}
