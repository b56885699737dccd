using WashAndGo.Helper;
using Xunit;

namespace WashAndGo.Tests.Program
{
    public class StringEncryptionHelperTests
    {
        [Fact]
        public void TheBackupPasswordIsStoredUnreadableAndComesBackAsItWas()
        {
            var stored = StringEncryptionHelper.EncryptString("pässwörd 42");

            Assert.DoesNotContain("42", stored);
            Assert.Equal("pässwörd 42", StringEncryptionHelper.DecryptString(stored));
        }
    }
}
