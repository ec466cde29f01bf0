/*
 * Checks the CSV reader and the weighted randomizer on plain inputs, with no game running. CSV
 * text is turned into UTF-8 bytes and parsed, and each row is read by header name through typed
 * getters. Randomizer draws are repeated often enough to show which keys can come out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SOLDANO;
using Xunit;

namespace GameTests
{
    public class DataTests
    {
        /// <summary>
        /// Every CSV test goes through here, so the reader is always given UTF-8 bytes and never a
        /// string.
        /// </summary>
        static CSVReader Read(string csv) => new CSVReader(Encoding.UTF8.GetBytes(csv));

        [Fact]
        public void CsvRowsAreKeyedByHeaderWithTypedCells()
        {
            // The header and rows end in \r\n. The second row has an empty weight, doubled quotes
            // and a bare \n inside a quoted cell.
            var csv = Read("name,weight,enabled,line\r\n" +
                           "Anna,3,true,\"Forgive me, Father\"\r\n" +
                           "Bert,,False,\"He said \"\"no\"\"\nand left\"\r\n");
            // Two rows, not three: the newline inside the quoted cell stays part of that cell.
            Assert.Equal(2, csv.data.Count);
            Assert.Equal("Anna", csv.data[0]["name"]);
            Assert.Equal(3, csv.data[0].IntValue("weight"));
            Assert.True(csv.data[0].BoolValue("enabled"));
            Assert.Equal("Forgive me, Father", csv.data[0].StringValue("line"));
            // An empty cell reads as 0 through IntValue.
            Assert.Equal(0, csv.data[1].IntValue("weight"));
            // The capitalised False still reads as false.
            Assert.False(csv.data[1].BoolValue("enabled"));
            Assert.Equal("He said \"no\"\nand left", csv.data[1]["line"]);
            // A header the file lacks gives the text #ERROR instead of throwing.
            Assert.Equal("#ERROR", csv.data[1]["missing"]);

            // the same numbers on a device whose locale writes decimals with a comma
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under de-DE the comma is the decimal separator, so reading 1.5 shows that
                // DoubleValue does not parse with the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.5, Read("weight\n1.5\n").data[0].DoubleValue("weight"));
            }
            finally
            {
                // Restored in finally, so a failed assertion cannot leave de-DE set for the tests
                // that run after.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CsvRowOfTheWrongLengthIsRefused()
        {
            // The third row has one cell under two headers. Assert.Throws matches only the exact
            // Exception type.
            var e = Assert.Throws<Exception>(() => Read("a,b\n1,2\n3\n"));
            Assert.Equal("Bad CSV format.", e.Message);
        }

        [Fact]
        public void RandomizerDrawsOnlyWeightedMatchingItems()
        {
            // Weight 0 keeps a key out of every draw. Across 200 draws, the chance that either
            // weight-5 key never shows up is about 2 × 0.5^200.
            var r = WeightedRandomizer.From(new Dictionary<string, int> { { "never", 0 }, { "a", 5 }, { "b", 5 } });
            var drawn = Enumerable.Range(0, 200).Select(_ => r.TakeOne()).ToHashSet();
            Assert.Equal(new HashSet<string> { "a", "b" }, drawn);
            // The filter leaves only b, so all 50 draws must be b.
            Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal("b", r.TakeOne(x => x != "a")));
            // When no key passes the filter, TakeOne returns null.
            Assert.Null(r.TakeOne(x => x == "none"));
        }

        [Fact]
        public void RandomizerSetKeepsOrOverwritesAndRemoves()
        {
            var r = WeightedRandomizer.From(new Dictionary<string, int> { { "a", 1 }, { "b", 2 }, { "c", 3 } });
            // With false, Set keeps the existing weight 1; with true it overwrites it with 9.
            r.Set("a", 9, false);
            Assert.Equal(1, r.GetWeight("a"));
            r.Set("a", 9, true);
            Assert.Equal(9, r.GetWeight("a"));
            // Removing by predicate drops a and b. Removing a again by key returns false, and a
            // removed key reports weight -1.
            r.Remove(x => x != "c");
            Assert.False(r.Remove("a"));
            Assert.Equal(-1, r.GetWeight("b"));
            Assert.Equal(new[] { "c" }, r.Data().Keys);
        }
    }
}
