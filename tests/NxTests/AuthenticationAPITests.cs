/*
 * Creates two sessions, validates one and a bogus token, then sleeps past the one-minute idle
 * limit while touching only one session, to show that validation restarts a session's idle clock.
 */
using System.Threading;
using Xunit;

namespace NxTests
{
    /// <summary>User sessions of the service (INI: SESSION_LEN=35, SESSION_IDLE_MIN=1).</summary>
    [Collection("service")]
    public class AuthenticationAPITests
    {
        readonly ServiceFixture fx;
        public AuthenticationAPITests(ServiceFixture fixture) { fx = fixture; }

        [Fact]
        public void SessionIsCreatedValidatedAndSweptWhenIdle()
        {
            var oAuth = fx.Service.oAuthentication;
            var oIdle = oAuth.GENERATE_USER_SESSION(142);
            var oUsed = oAuth.GENERATE_USER_SESSION(143);
            // Token length follows SESSION_LEN.
            Assert.Equal(35, oIdle.Session.Length);
            Assert.Equal(142, oIdle.Login);
            Assert.Null(oIdle.Msg);
            Assert.NotEqual(oIdle.Session, oUsed.Session);

            var oRet = oAuth.VALIDATE_USER_SESSION(oIdle.Session);
            Assert.True(oRet.isActive);
            Assert.Equal(142, oRet.Login);
            oRet = oAuth.VALIDATE_USER_SESSION("x");
            Assert.False(oRet.isActive);
            Assert.Equal("Invalid/Expired session, re-authenticate for the token ", oRet.Msg);

            // a validation moves the idle clock on: after 62 s only the session left alone is gone
            Thread.Sleep(40000);
            // At 40 s both sessions are inside the minute; validating oUsed here restarts its
            // clock, so at 62 s it has been idle 22 s while oIdle has been idle 62 s and is swept.
            Assert.True(oAuth.VALIDATE_USER_SESSION(oUsed.Session).isActive);
            Thread.Sleep(22000);
            Assert.False(oAuth.VALIDATE_USER_SESSION(oIdle.Session).isActive);
            Assert.Equal(143, oAuth.VALIDATE_USER_SESSION(oUsed.Session).Login);
        }
    }
}
