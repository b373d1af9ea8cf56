/*
 * Checks MongoId against Json.NET: it is read from a plain string, from an object holding the text
 * under $id, or from a bare number, and it is written back as a plain string; equality, the
 * implicit conversion from string and hashing all follow the text.
 */
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Mongo;
using Newtonsoft.Json;
using Xunit;

namespace Quatatia.Tests.Model
{
    public class MongoIdTests
    {
        private const string Id = "5f1a00000000000000000001";

        [Fact]
        public void IdIsReadFromEachFormTheServerSendsAndWrittenAsItsText()
        {
            var plain = JsonConvert.DeserializeObject<MongoId>("\"" + Id + "\"");
            var wrapped = JsonConvert.DeserializeObject<MongoId>("{\"$id\":\"" + Id + "\"}");
            // A numeric id keeps its digits as its text.
            var number = JsonConvert.DeserializeObject<MongoId>("42");

            Assert.Equal(Id, plain.Value);
            Assert.Equal(plain, wrapped);
            Assert.Equal("42", number.Value);
            Assert.Equal("\"" + Id + "\"", JsonConvert.SerializeObject(plain));
        }

        [Fact]
        public void IdsAreEqualByTheirTextAndHashAlike()
        {
            MongoId id = Id;

            Assert.True(id.Equals(new MongoId(Id)));
            Assert.True(id == Id);
            Assert.False(id.Equals(new MongoId("5f1a00000000000000000002")));
            Assert.Contains(new MongoId(Id), new HashSet<MongoId> { id });
        }
    }
}
