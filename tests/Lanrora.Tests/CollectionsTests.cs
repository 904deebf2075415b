/*
 * Exercises small collection and cookie helpers: an XML-serializable dictionary, a dictionary that
 * returns a default for missing keys, sequence extensions, and the mapping between CookieSameSite
 * kinds and their names. Each test builds its own data and touches no shared state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Lanrora.BaseClassLibrary.Collections.Generic;
using Lanrora.BaseClassLibrary.Net;
using Xunit;

namespace Lanrora.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void TheXmlDictionaryRoundTrips()
        {
            var dictionary = new SerializableDictionary<string, int> { ["a"] = 1, ["b"] = 2 };
            var serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            var writer = new StringWriter();
            serializer.Serialize(writer, dictionary);

            var read = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(writer.ToString()));
            // An empty root element must read back as an empty dictionary, not throw.
            var empty = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader("<dictionary />"));

            Assert.Equal(dictionary, read);
            Assert.Empty(empty);
        }

        [Fact]
        public void SettingTheDefaultValueRemovesTheKey()
        {
            var dictionary = new DictionaryWithDefaultOnMiss<string, string>("none") { ["a"] = "x" };

            Assert.Equal("none", dictionary["missing"]);
            // Storing the default value deletes the key, yet reads still return the default, so to
            // a reader the two states look alike.
            dictionary["a"] = "none";
            Assert.False(dictionary.ContainsKey("a"));
            Assert.Equal("none", dictionary["a"]);
        }

        [Fact]
        public void SequenceHelpersKeepOrderAndDuplicatesAsDocumented()
        {
            int[] numbers = { 1, 2, 2, 3 };

            Assert.Equal(new[] { 0, 1, 2, 2, 3, 4 }, IEnumerableEx.Concat(IEnumerableEx.Prepend(numbers, 0), 4));
            Assert.Equal(new[] { 1, 3 }, IEnumerableEx.Except(numbers, 2));
            // ExceptWhere drops items matching the predicate: the odd 1 and 3 go, both 2s stay.
            Assert.Equal(new[] { 2, 2 }, numbers.ExceptWhere(n => n % 2 == 1));
            // Distinct with a comparison keeps the first of each equal group in order, so 1,2,2,3
            // gives 1,2,3; the StringBuilder case shows it compares by content for a type without
            // value equality.
            Assert.Equal(new[] { 1, 2, 3 }, numbers.Distinct((x, y) => x == y));
            Assert.Equal(new[] { "a", "b" }, new[] { new StringBuilder("a"), new StringBuilder("a"), new StringBuilder("b") }.Distinct((x, y) => x.ToString() == y.ToString()).Select(x => x.ToString()));
            Assert.True(numbers.ContainsAny(new[] { 9, 3 }));
            // An empty candidate list gives false.
            Assert.False(numbers.ContainsAny(new int[0]));
            Assert.True(new[] { "A" }.ContainsAny(new[] { "a" }, StringComparer.OrdinalIgnoreCase));
            Assert.Equal("a;b", new[] { "a", "b" }.StringJoin(";"));
        }

        [Fact]
        public void CookieSameSiteNamesRoundTripAndUnknownNamesAreUnspecified()
        {
            foreach (CookieSameSite.Kind kind in Enum.GetValues<CookieSameSite.Kind>())
            {
                Assert.Equal(kind, CookieSameSite.FromString(new CookieSameSite(kind).ToString()).SameSiteKind);
            }
            Assert.Equal("no_restriction", new Cookie { SameSite = new CookieSameSite(CookieSameSite.Kind.None) }.SameSite.ToString());
            // Names are matched exactly, so a name that differs from what ToString gives, such as
            // Lax here, falls back to Unspecified.
            Assert.Equal(CookieSameSite.Kind.Unspecified, CookieSameSite.FromString("Lax").SameSiteKind);
            // A kind outside the enum makes ToString throw rather than return a name.
            Assert.Throws<NotImplementedException>(() => new CookieSameSite((CookieSameSite.Kind)9).ToString());
        }
    }
}
