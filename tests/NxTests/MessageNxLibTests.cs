/*
 * Exercises the message centre in one pass. A broadcast (profile 0) and a message for profile 107
 * are posted, then listed for the admin, shown in the profile inboxes, marked read, edited and
 * deleted; finally a profile is looked up by e-mail. Parameters travel as Reserve1 to Reserve3
 * strings whose meaning changes from call to call. Lists put the newest message first, so the two
 * posts are separated by a short sleep.
 */
using System.Linq;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>Message centre: admin post/edit/delete/list, the user inbox and read marks, lookup by email.</summary>
    [Collection("service")]
    public class MessageNxLibTests
    {
        readonly ServiceFixture fx;
        public MessageNxLibTests(ServiceFixture fixture) { fx = fixture; }

        /// <summary>
        /// Builds an informational pop-up with a fixed expiry. MsgId 0 makes
        /// ADD_EDIT_MESSAGE_CENTER insert; a real ID makes it update.
        /// </summary>
        static MXGNx_INFO Message(int nProfile, string sText)
        {
            return new MXGNx_INFO { MsgId = 0, Profile = nProfile, oMsg = MXGNx_TYPE.INFORMATION, MessageText = sText, oDisplayType = MXGNx_DISPLAY_TYPE.POP,
                ClientRead = ENABLE_DISABLE.ENABLE, Expiry = new TIMESTAMP_INFO { Tm_Str = "2027-01-01 00:00:00" } };
        }

        [Fact]
        public void MessagesArePostedListedReadAndDeleted()
        {
            var oMsg = fx.Service.oMessage;
            Assert.Equal("Message pushed successfully ", oMsg.ADD_EDIT_MESSAGE_CENTER(Message(0, "Maintenance")).MSG_USER);
            // Gives the second post a later time, so the newest-first order checked below is
            // fixed.
            System.Threading.Thread.Sleep(20);
            Assert.True(oMsg.ADD_EDIT_MESSAGE_CENTER(Message(107, "For 107")).Result);

            // Reserve1 is the profile. Reserve2 and Reserve3 select rows 1 to 10, which hold both
            // the profile's own message and the broadcast.
            var oAll = oMsg.GET_ADM_PROFILE_MESSAGES(new MXGNx_IN_PARAM { Reserve1 = "107", Reserve2 = "1", Reserve3 = "10" });
            Assert.Equal(2, oAll.Count);
            Assert.Equal(new[] { "For 107", "Maintenance" }, oAll.lstMsgs.Select(m => m.MessageText));
            Assert.Equal("2027-01-01 00:00:00", oAll.lstMsgs[1].Expiry.Tm_Str);
            // With Reserve2 and Reserve3 both 2, only the second, older message comes back. The
            // two values therefore act as a row range, not a page number and size, since page 2 of
            // size 2 would be empty.
            Assert.Equal("Maintenance", oMsg.GET_ADM_PROFILE_MESSAGES(new MXGNx_IN_PARAM { Reserve1 = "107", Reserve2 = "2", Reserve3 = "2" }).lstMsgs.Single().MessageText);
            // By the newest-first order, index 0 is the profile's own message and index 1 is the
            // broadcast.
            int nBroadcast = oAll.lstMsgs[1].MsgId, nOwn = oAll.lstMsgs[0].MsgId;

            Assert.Equal(new[] { nOwn, nBroadcast }, oMsg.GET_LOGIN_PROFILE_MESSAGES(new MXGNx_IN_PARAM { Reserve1 = "107" }).Select(m => m.MsgId));
            // Reserve2 is the message ID and Reserve3 the read flag.
            var oRead = oMsg.UPDATE_USER_READ(new MXGNx_IN_PARAM { Reserve1 = "107", Reserve2 = nBroadcast.ToString(), Reserve3 = "1" });
            Assert.Equal("You marked the message as 'Read'", oRead.MSG_USER);
            Assert.True(oMsg.UPDATE_USER_READ(new MXGNx_IN_PARAM { Reserve1 = "107", Reserve2 = nOwn.ToString(), Reserve3 = "1" }).Result);
            // Once both messages are marked read, 107's inbox is empty while 108 still sees the
            // broadcast, so read marks are kept per profile.
            Assert.Empty(oMsg.GET_LOGIN_PROFILE_MESSAGES(new MXGNx_IN_PARAM { Reserve1 = "107" }));
            Assert.Equal(nBroadcast, oMsg.GET_LOGIN_PROFILE_MESSAGES(new MXGNx_IN_PARAM { Reserve1 = "108" }).Single().MsgId);
            // a message aimed at 107 is not 108's to mark
            Assert.False(oMsg.UPDATE_USER_READ(new MXGNx_IN_PARAM { Reserve1 = "108", Reserve2 = nOwn.ToString(), Reserve3 = "1" }).Result);

            var oEdit = Message(107, "Edited");
            oEdit.MsgId = nOwn;
            Assert.Equal("Message updated successfully ", oMsg.ADD_EDIT_MESSAGE_CENTER(oEdit).MSG_USER);
            var oOne = oMsg.GET_ADMIN_MESSAGE(new MXGNx_IN_PARAM { Reserve1 = nOwn.ToString() });
            Assert.Equal("Edited", oOne.MessageText);
            Assert.Equal(107, oOne.Profile);
            Assert.Equal("Message deleted sucecssfully ", oMsg.DELETE_EDIT_MESSAGE(new MXGNx_IN_PARAM { Reserve1 = nOwn.ToString() }).MSG_USER);
            // A deleted ID returns an empty message with MsgId 0 rather than null.
            Assert.Equal(0, oMsg.GET_ADMIN_MESSAGE(new MXGNx_IN_PARAM { Reserve1 = nOwn.ToString() }).MsgId);

            // Profile 104 is expected to come from the seed rows; an unknown address returns -1.
            Assert.Equal(104, oMsg.SEARCH_USERS_BYEMAIL(new MXGNx_IN_PARAM { Reserve1 = "mo@core.test" }).Result);
            Assert.Equal(-1, oMsg.SEARCH_USERS_BYEMAIL(new MXGNx_IN_PARAM { Reserve1 = "nobody@core.test" }).Result);
        }
    }
}
