/*
 * Checks what ProgramLogin returns when nothing listens on the port, and when StandInSession
 * accepts or refuses the user.
 */
using Xunit;

namespace RemoteAppServer.Tests
{
    public class SignInTests : StandInTest
    {
        [Fact]
        public void SignInToAServerThatIsNotThereReturnsZeroWithTheConnectionError()
        {
            RemoteAppServerClient client = new RemoteAppServerClient();
            client.Set_Appserver("127.0.0.1", FreePort());

            int result = client.ProgramLogin(new object[] { "ana" }, out object dataOut, out string error);

            // A failed connection still returns 0, so only the error text tells it apart from a
            // successful sign-in.
            Assert.Equal(0, result);
            Assert.Equal(0, dataOut);
            Assert.Contains("127.0.0.1", error);
        }

        [Fact]
        public void AUserSignsInAndAnEmptyUserIsRefused()
        {
            Assert.Equal(0, Client.ProgramLogin(new object[] { "ana" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);

            // StandInSession refuses an empty user with 1 and its text.
            Assert.Equal(1, Client.ProgramLogin(new object[] { "" }, out _, out error));
            Assert.Equal("A user is needed to sign in", error);
        }
    }
}
