/*
 * Checks JsonBuilder's chained writer. Nested dictionaries and lists come out with commas between
 * entries, quotes and newlines escaped, 1.5 written with a dot and a UTC time as ISO 8601 ending
 * in Z. ToString throws while a Dictionary block has no matching EndDictionary.
 */
using System;
using RalneVan.Impl;
using Xunit;

namespace Game.Tests.Sdk
{
    public class JsonBuilderTests
    {
        [Fact]
        public void Writes_nested_values_escaped_with_commas_between_them()
        {
            var json = new JsonBuilder()
                .Dictionary()
                    .Value("name", "say \"hi\"\n")
                    .Value("score", 1.5)
                    .Value("at", new DateTime(2015, 6, 1, 12, 30, 0, DateTimeKind.Utc))
                    .Value("list", new object[] { 1, true, null })
                    .Dictionary("inner")
                        .Value("x", 1)
                    .EndDictionary()
                .EndDictionary()
                .ToString();

            Assert.Equal("""{"name":"say \"hi\"\n","score":1.5,"at":"2015-06-01T12:30:00Z","list":[1,true,null],"inner":{"x":1}}""", json);
        }

        [Fact]
        public void A_block_left_open_cannot_be_written()
        {
            // One Dictionary with no EndDictionary leaves a block open.
            var builder = new JsonBuilder().Dictionary().Value("a", 1);

            Assert.Throws<RalneVan.Exception>(() => builder.ToString());
        }
    }
}
