/*
 * Checks how addresses are shown as text, packed into the cache string, unpacked from it, and
 * joined into name and address lists.
 */
using Xunit;

namespace Zaltenor.Mail.Tests
{
    /// <summary>Addresses.</summary>
    public class AddressTests
    {
        [Fact]
        public void DisplayText()
        {
            Assert.Equal("Al <al@x.com>", new MailAddress("Al", "al@x.com", MailAddressType.SMTP).ToString());
            // A name equal to the address, or an empty name, shows the bare address, while an EX
            // address shows only its name.
            Assert.Equal("al@x.com", new MailAddress("al@x.com", "al@x.com", MailAddressType.SMTP).ToString());
            Assert.Equal("al@x.com", new MailAddress("", "al@x.com", MailAddressType.SMTP).ToString());
            Assert.Equal("Al", new MailAddress("Al", "/o=x/cn=al", MailAddressType.EX).ToString());

            var list = new MailAddresses { new MailAddress("", "", MailAddressType.SMTP), new MailAddress("Al", "al@x.com", MailAddressType.SMTP), new MailAddress("Bo", null, MailAddressType.SMTP) };
            // The entry with empty name and address is left out, Bo without an address shows just
            // the name, and entries are joined with "; ".
            Assert.Equal("Al <al@x.com>; Bo", list.ToString());
        }

        [Fact]
        public void PackedForTheCacheAndUnpackedSkippingMalformedPieces()
        {
            var list = new MailAddresses { new MailAddress("Al", "al@x.com", MailAddressType.SMTP), new MailAddress("Bo", "bo@x.com", MailAddressType.EX) };
            string packed = list.PackToString();
            // Each address packs as name,address,type and the addresses are joined by "|". The EX
            // address goes out with an empty address field, as Bo,,EX shows.
            Assert.Equal("Al,al@x.com,SMTP|Bo,,EX", packed);

            // The unknown type OTHER comes back as SMTP, and "bad" lacks fields and is skipped, so
            // 3 of the 4 pieces unpack.
            MailAddresses unpacked = MailAddresses.UnpackFromString(packed + "|Cy,cy@x.com,OTHER|bad");
            Assert.Equal(3, unpacked.Count);
            Assert.Equal("al@x.com", unpacked[0].Address);
            Assert.Equal("Bo", unpacked[1].Name);
            Assert.Equal(MailAddressType.EX, unpacked[1].Type);
            Assert.Equal("Cy", unpacked[2].Name);
            Assert.Equal(MailAddressType.SMTP, unpacked[2].Type);
            Assert.Empty(MailAddresses.UnpackFromString(""));
            Assert.Null(MailAddress.UnpackFromString("Bo,EX"));
        }

        [Fact]
        public void NamesAndAddressesJoined()
        {
            var list = new MailAddresses { new MailAddress("Al", "a@x.com", MailAddressType.SMTP), new MailAddress("Ex", "/o=x", MailAddressType.EX), new MailAddress("Bo", "b@x.com", MailAddressType.SMTP) };
            Assert.Equal("Al+Ex+Bo", list.PackNamesToString());
            // The EX address adds an empty piece, so two separators stand side by side.
            Assert.Equal("a@x.com++b@x.com", list.PackAddressesToString());
            Assert.Equal("a@x.com;;b@x.com", list.PackAddressesToString(";"));
        }
    }
}
