/*
 * Handles the server's reply about saved analytics. A "success" value of true records the send
 * time and notifies Analytics. False, or any error reading that attribute, moves the next attempt
 * an hour ahead and logs the message.
 */
using System;
using System.Xml.Linq;
using AbGui.Models;
using AbSettings;

namespace AbApi.Handlers
{
    public class DefaultApiAnalyticsSavedHandler
    {
        public virtual void HandleAnalyticsSaved(object sender, XElement xml)
        {
            var message = xml.Value;
            try
            {
                var successStr = xml.Attribute("success").Value;
                // Boolean.Parse accepts only "true" or "false", in any case. Any other text, or a
                // missing attribute, goes to the catch.
                var success = Boolean.Parse(successStr);
                if (success)
                {
                    G.Store.Set("SettingKey_LAST_A_SENT_DATETIME", DateTime.Now);
                    Analytics.AnalyticsSentSucessfully();
                }
                else
                {
                    AbApiCall.NextAnalyticsOnCallFineDateTime = DateTime.Now.AddHours(1);
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        G.log(message);
                    }
                }
            }
            catch (Exception)
            {
                AbApiCall.NextAnalyticsOnCallFineDateTime = DateTime.Now.AddHours(1);
                G.log("Error updating alytics - " + message);
            }
        }

    }
}
