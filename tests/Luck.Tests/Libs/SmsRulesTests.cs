/*
 * Two static AppSMSService rules are checked directly, with no setup: counting the parts of a text
 * and reshaping a marketing text's brackets by SMS property.
 */
using Luck.Garvetra.SMS;
using Xunit;

namespace Luck.Tests.Libs
{
    /// <summary>The SMS sending rules of Luck.Garvetra.SMS that need no server: how parts are counted and how marketing texts are signed.</summary>
    public class SmsRulesTests
    {
        [Fact]
        public void Parts_are_counted_per_67_characters_with_five_more_on_the_juncheng_gallery()
        {
            // The counts fit one part per 67 characters, rounded up: 67 gives 1, 68 gives 2, 134
            // (two times 67) gives 2 and 135 gives 3.
            Assert.Equal(1, AppSMSService.SmsContent2Count(new string('a', 66), "g1"));
            Assert.Equal(1, AppSMSService.SmsContent2Count(new string('a', 67), "g1"));
            Assert.Equal(2, AppSMSService.SmsContent2Count(new string('a', 68), "g1"));
            Assert.Equal(2, AppSMSService.SmsContent2Count(new string('a', 134), "g1"));
            Assert.Equal(3, AppSMSService.SmsContent2Count(new string('a', 135), "g1"));
            // For "juncheng" the limit is lower: 61 characters still fit one part, but 63 need
            // two.
            Assert.Equal(1, AppSMSService.SmsContent2Count(new string('a', 61), "juncheng"));
            Assert.Equal(2, AppSMSService.SmsContent2Count(new string('a', 63), "juncheng"));
        }

        [Fact]
        public void Marketing_texts_get_their_signature_in_front_and_round_brackets_inside_while_event_texts_stay()
        {
            const string text = "周末【会员】8折【小店】";
            // The trailing 【小店】 moves to the front, and the inner 【会员】 becomes (会员) with ASCII
            // parentheses.
            Assert.Equal("【小店】周末(会员)8折", AppSMSService.ProcessContentZT(text, SmsPropertyEnum.SmsAD, "g1"));
            // Event texts are returned exactly as given.
            Assert.Equal(text, AppSMSService.ProcessContentZT(text, SmsPropertyEnum.SmsEvent, "g1"));
        }
    }
}
