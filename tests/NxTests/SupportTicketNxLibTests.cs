/*
 * Takes one support ticket for profile 117 through its whole life. A client opens it with a first
 * message, an agent replies and the reply is edited, the client views list it, staff mark it read,
 * and it is closed. The last step counts lines in SupportTicket.log to show that the close was
 * logged.
 */
using System.Linq;
using StructNxLib;
using Xunit;

namespace NxTests
{
    /// <summary>Support tickets: open, reply and edit, client views, staff list and status.</summary>
    [Collection("service")]
    public class SupportTicketNxLibTests
    {
        readonly ServiceFixture fx;
        public SupportTicketNxLibTests(ServiceFixture fixture) { fx = fixture; }

        [Fact]
        public void TicketIsOpenedRepliedListedAndClosed()
        {
            var oTkt = fx.Service.oSupportTicket;
            // The ticket and the client's first message are created in one call.
            var oRet = oTkt.MAKE_SUPPORT_TICKET(new TKTNx_RAISE_TKT {
                uTkt_Master = new TKTNx_MASTER { uMasterId = 117, uSubject = "Login", uName = "Ann", uType = TKTNx_TICKET_TYPE.SUPPORT, uStatus = TKTNx_TICKET_STATUS.OPEN, uPriority = TKTNx_TICKET_PRIORITY.MINOR, uDepartment = TKTNx_EXEC_DEPARTMENT.TECHNICAL },
                uTkt_Message = new TKTNx_MESSAGE { uName = "Ann", uMessage = "help", uSource = TKTNx_SOURCE.CLIENT, uStatus = TKTNx_MSG_STATUS.UNREAD } });
            int nTicket = oRet.Result;
            Assert.True(nTicket > 0);
            Assert.Equal("Ticket #" + nTicket + " generated sucessfully ", oRet.MSG_USER);

            // Gives the reply a later time than the opening message, which the newest-first order
            // checked below depends on.
            System.Threading.Thread.Sleep(20);
            Assert.Equal("Ticket is replied succesfully ", oTkt.MAKE_SUPPORT_MESSAGE(new TKTNx_MESSAGE { sTicket = nTicket, uName = "Agent", uMessage = "ok", uSource = TKTNx_SOURCE.AGENT }).MSG_USER);
            // The reply's ID is not returned, so it is read back by its text.
            int nReply = System.Convert.ToInt32(fx.Scalar("SELECT MessageId FROM tbl_Ticket_Info WHERE TicketId = @p0 AND [Message] = 'ok'", nTicket));
            // A message with sMessageId set edits that message instead of adding one, changing
            // only its text and attachment.
            Assert.True(oTkt.MAKE_SUPPORT_MESSAGE(new TKTNx_MESSAGE { sMessageId = nReply, uMessage = "ok, fixed", uAttachment = "log.txt" }).Result);

            var oOpen = oTkt.GET_CLNT_TKT(117, (int)TKTNx_TICKET_STATUS.OPEN);
            Assert.Equal(1, oOpen.Count);
            Assert.Equal(nTicket, oOpen.lstTicket.Single().sTicket);
            var oMessages = oTkt.GET_CLNT_TKT_MESSAGE(nTicket).lstTicket;
            // Newest first: the edited reply, then the client's message. A message with no
            // attachment reads back as an empty string.
            Assert.Equal(new[] { "ok, fixed", "help" }, oMessages.Select(m => m.uMessage));
            Assert.Equal(new[] { "log.txt", "" }, oMessages.Select(m => m.uAttachment));

            var oStaff = oTkt.GET_ADM_TKT(new TKTNx_PARAM { Reserve1 = "0", Reserve2 = "1", Reserve3 = "20" });
            // Staff see the client's message as unread until the read status is set for the ticket
            // ID given in Reserve1.
            Assert.Equal(TKTNx_READ_UNREAD.UNREAD, oStaff.lstTicket.Single(t => t.sTicket == nTicket).oChatStatus);
            Assert.True(oTkt.UPDATE_SUPPORT_TICKET_READ_STATUS(new TKTNx_PARAM { Reserve1 = nTicket.ToString(), Reserve2 = "1", Reserve3 = "1" }).Result);
            Assert.Equal(TKTNx_READ_UNREAD.READ, oTkt.GET_ADM_TKT(new TKTNx_PARAM { Reserve1 = "0", Reserve2 = "1", Reserve3 = "20" }).lstTicket.Single(t => t.sTicket == nTicket).oChatStatus);

            System.Func<int> fnLogged = () => LoggerNxLibTests.LogLines("SupportTicket.log").Count(s => s.EndsWith("UPDATE_SUPPORT_TICKET Ticket updated successfully "));
            // Counted before the close, because other runs through the shared fixture may already
            // have logged the same line.
            int nLogged = fnLogged();
            Assert.Equal("Ticket updated successfully ", oTkt.UPDATE_SUPPORT_TICKET(nTicket, TKTNx_TICKET_STATUS.CLOSE).MSG_USER);
            Assert.Equal(0, oTkt.GET_CLNT_TKT(117, (int)TKTNx_TICKET_STATUS.OPEN).Count);
            Assert.Equal(nTicket, oTkt.GET_CLNT_TKT(117, (int)TKTNx_TICKET_STATUS.CLOSE).lstTicket.Single().sTicket);
            // the library logs to the file the service names for it
            Assert.Equal(nLogged + 1, fnLogged());
        }
    }
}
