/*
 * Checks that each NACK code the fake replies with reaches the error callback as the ErrorCodes
 * value of that number.
 */
using LinkCommunication.Core;
using System.Linq;
using Xunit;

namespace LinkCommunication.Tests
{
    public class ReplyTests
    {
        [Fact]
        public void NackCodesGiveTheirErrorCodes()
        {
            FakeManager manager = new FakeManager();
            foreach (int code in new[] { 0x10 }.Concat(Enumerable.Range(0x30, 12)))
            {
                // The reply is 02, 15, the code as two hex digits, then 03.
                manager.Reply = "USB: 0215" + code.ToString("X2") + "03";
                Assert.Equal(((ErrorCodes)code).ToString(), FakeManager.Run((cb, err) => manager.ReadProdVersionSoft(cb, err)));
            }
            manager.Close();
        }
    }
}
