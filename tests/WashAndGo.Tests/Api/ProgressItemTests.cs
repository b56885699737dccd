using System.IO;
using System.Threading;
using WashAndGo.Api;
using Xunit;

namespace WashAndGo.Tests.Api
{
    public class ProgressItemTests
    {
        private class FailingItem : ProgressItem
        {
            /// <summary>
            /// The item runs without a log.
            /// </summary>
            public FailingItem() : base(null) { }

            protected override void Worker() => throw new IOException("The disk is gone");
        }

        [Fact]
        public void AFailedRunEndsAsErrorAndRaisesNoFinished()
        {
            var item = new FailingItem();
            var failed = new ManualResetEventSlim();
            var finished = new ManualResetEventSlim();
            item.Failed += (sender, args) => failed.Set();
            item.Finished += (sender, args) => finished.Set();

            item.Start();

            Assert.True(failed.Wait(30000));
            // Finished must not come at all, so waiting a second for it is enough to show that a
            // failed run raises Failed only.
            Assert.False(finished.Wait(1000));
            Assert.Equal(StatusType.Error, item.Status);
        }
    }
}
