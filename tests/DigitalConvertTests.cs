/*
 * Checks that StreamToBytes rewinds: a stream left at its end after writing three bytes still
 * returns all three.
 */
using Solredex.CC.DigitalHelper;
using System.IO;
using Xunit;

namespace Solredex.CC.Tests
{
    public class DigitalConvertTests
    {
        [Fact]
        public void StreamToBytesReadsFromTheStartOfAWrittenStream()
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(new byte[] { 1, 2, 3 }, 0, 3);

            Assert.Equal(new byte[] { 1, 2, 3 }, DigitalConvert.StreamToBytes(stream));
        }
    }
}
