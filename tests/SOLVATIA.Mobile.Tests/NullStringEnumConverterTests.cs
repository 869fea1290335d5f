/*
 * Checks how TaskType values round-trip through Json.NET on a class with a plain and a nullable
 * TaskType property. Names are read without regard to case and written back in their declared
 * spelling. A bad value does not throw: the name "Unknown" becomes TaskType.None on the plain
 * property, and a bare number becomes null on the nullable one.
 */
using Newtonsoft.Json;
using SOLVATIA.Common.Enums;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    public class NullStringEnumConverterTests
    {
        private class Holder
        {
            public TaskType Type { get; set; }
            public TaskType? OptionalType { get; set; }
        }

        [Fact]
        public void ReadsNamesCaseInsensitivelyAndWritesNames()
        {
            var holder = JsonConvert.DeserializeObject<Holder>("{\"Type\":\"ooscheck\",\"OptionalType\":\"PloomDevice\"}");

            Assert.Equal(TaskType.OOSCheck, holder.Type);
            Assert.Equal(TaskType.PloomDevice, holder.OptionalType);
            Assert.Equal("{\"Type\":\"OOSCheck\",\"OptionalType\":\"PloomDevice\"}", JsonConvert.SerializeObject(holder));
        }

        [Fact]
        public void UnknownNamesAndNumbersFallBackInsteadOfThrowing()
        {
            var holder = JsonConvert.DeserializeObject<Holder>("{\"Type\":\"Unknown\",\"OptionalType\":108550000}");

            Assert.Equal(TaskType.None, holder.Type);
            Assert.Null(holder.OptionalType);
        }
    }
}
