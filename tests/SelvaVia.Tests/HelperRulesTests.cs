/*
 * Pins the rules of GeneralHelper's email, phone and MD5 helpers, of CandidateItem's display text
 * and of FBResource's symbol lists.
 */
using Xunit;

namespace SelvaVia.Tests
{
    public class HelperRulesTests
    {
        [Fact]
        public void AccountChecksAndHash()
        {
            // Surrounding spaces are accepted, a domain without a dot is not, and null gives false
            // instead of throwing.
            Assert.True(GeneralHelper.IsEmail(" a.b@mail.example.com "));
            Assert.False(GeneralHelper.IsEmail("a@b"));
            Assert.False(GeneralHelper.IsEmail(null));
            Assert.True(GeneralHelper.IsPhone("13812345678"));
            Assert.False(GeneralHelper.IsPhone("12812345678"));
            Assert.False(GeneralHelper.IsPhone(null));
            // The digest comes back as uppercase hex of the input's ASCII bytes.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", GeneralHelper.CreateMD5("abc"));
            // Characters outside ASCII hash as '?'.
            Assert.Equal(GeneralHelper.CreateMD5("?"), GeneralHelper.CreateMD5("ā"));
        }

        [Fact]
        public void CandidateTextFollowsInputTypeAndBothForms()
        {
            var ci = new CandidateItem { RM = "buddha", TC = "बुद्ध" };
            // The first argument picks which form leads; true appends the other form after three
            // spaces.
            ci.set_content(0, true);
            Assert.Equal("buddha   बुद्ध", ci.Content);
            ci.set_content(1, true);
            Assert.Equal("बुद्ध   buddha", ci.Content);
            ci.set_content(1, false);
            Assert.Equal("बुद्ध", ci.Content);
            ci.set_content(0, false);
            Assert.Equal("buddha", ci.Content);
            Assert.Equal("बुद्ध", ci[1]);
            Assert.Equal("buddha", ci[2]);
        }

        [Fact]
        public void SymbolListsByIndex()
        {
            // GetAllList fills the lists, so it has to run before get_list_by_index; index 0
            // returns special_list itself.
            FBResource.GetAllList();
            Assert.Contains("卍", FBResource.get_list_by_index(1));
            Assert.Contains("😂", FBResource.get_list_by_index(2));
            Assert.Contains("^_^", FBResource.get_list_by_index(3));
            Assert.Same(FBResource.special_list, FBResource.get_list_by_index(0));
            Assert.Equal(20, FBResource.kb_top_list.Count);
        }
    }
}
