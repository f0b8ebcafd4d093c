/*
 * Tests ChatCoder's fixed-size buffers. EncodeString writes UTF-8 cut at a whole character and
 * leaves the remaining bytes zero. DecodeString stops at the first zero byte, or at the buffer's
 * end when there is none.
 */
using System.Text;
using Xunit;

namespace Tests.Platform
{
    public class ChatCoderTests
    {
        [Theory]
        [InlineData("abcdefghij", 8, "abcdefgh")]
        [InlineData("\u4f60\u597d\u4e16\u754c", 8, "\u4f60\u597d")]
        public void EncodeKeepsWholeCharactersWithinTheBuffer(string pText, int pBufferSize, string pExpected)
        {
            byte[] buffer = new byte[pBufferSize];
            new ChatCoder().EncodeString(pText, buffer);

            int length = Encoding.UTF8.GetByteCount(pExpected);
            Assert.Equal(pExpected, Encoding.UTF8.GetString(buffer, 0, length));
            Assert.All(buffer[length..], b => Assert.Equal(0, b));
        }

        [Fact]
        public void DecodeReadsUpToTheFirstZeroByte()
        {
            byte[] buffer = new byte[16];
            new ChatCoder().EncodeString("hi there", buffer);
            // Zeroing byte 2 makes "hi" the whole decoded text.
            buffer[2] = 0;

            Assert.Equal("hi", new ChatCoder().DecodeString(buffer));
        }

        [Fact]
        public void DecodeReadsAFullBufferWithNoZeroByte()
        {
            byte[] buffer = new byte[8];
            new ChatCoder().EncodeString("abcdefghij", buffer);

            Assert.Equal("abcdefgh", new ChatCoder().DecodeString(buffer));
        }
    }
}
