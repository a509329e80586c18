using System.Collections.Generic;
using Alnofen.Core.LocalData;
using Xunit;

namespace Alnofen.Tests
{
    public class RulesTests
    {
        [Fact]
        public void SemiNumericComparerPutsNumbersFirstInNumericOrderThenWords()
        {
            var ids = new List<string> { "Tumelo", "10", "2", "Amen", "1", "25" };
            ids.Sort(new SemiNumericComparer());
            Assert.Equal(new[] { "1", "2", "10", "25", "Amen", "Tumelo" }, ids);
        }
    }
}
