using System;
using System.IO;
using System.Xml.Linq;
using AbApi;
using AbApi.Handlers;
using AbSettings;
using Xunit;

namespace WashAndGo.Tests.AbApi
{
    /// <summary>
    /// Tests in one xunit collection never run in parallel, which this test needs because it swaps
    /// the global G.S.AppName and the static NextAnalyticsOnCallFineDateTime.
    /// </summary>
    [Collection("Environment")]
    public class DefaultApiAnalyticsSavedHandlerTests
    {
        [Fact]
        public void SuccessStoresTheSentDateAndFailurePostponesTheNextCallByAnHour()
        {
            var appName = G.S.AppName;
            G.S.AppName = "WashAndGo.Tests." + Guid.NewGuid().ToString("N");
            try
            {
                var handler = new DefaultApiAnalyticsSavedHandler();
                var before = DateTime.Now;

                handler.HandleAnalyticsSaved(new AbApiCall(), XElement.Parse("<analytics success=\"true\" />"));
                var sent = G.Store.Get("SettingKey_LAST_A_SENT_DATETIME", DateTime.MinValue);
                Assert.InRange(sent, before, DateTime.Now);

                // The field is static and shared, so it is reset first; the check below then sees
                // only the postponement this failure sets.
                AbApiCall.NextAnalyticsOnCallFineDateTime = DateTime.MinValue;
                handler.HandleAnalyticsSaved(new AbApiCall(), XElement.Parse("<analytics success=\"false\">quota exceeded</analytics>"));
                // The next call is set one hour after the failure, so it lies between before + 1 h
                // and now + 1 h.
                Assert.InRange(AbApiCall.NextAnalyticsOnCallFineDateTime, before.AddHours(1), DateTime.Now.AddHours(1));
                // A failed send leaves the stored sent date as the successful one wrote it.
                Assert.Equal(sent, G.Store.Get("SettingKey_LAST_A_SENT_DATETIME", DateTime.MinValue));
            }
            finally
            {
                // The folder is deleted before the name is put back, so it is the folder seen
                // under the test's name.
                if (Directory.Exists(G.S.DataFolder))
                    Directory.Delete(G.S.DataFolder, true);
                G.S.AppName = appName;
            }
        }
    }
}
