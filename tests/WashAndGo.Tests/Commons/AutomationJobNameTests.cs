using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AbLanguage;
using WashAndGo.Api.Model.Enums;
using WashAndGo.Common.Services;
using WashAndGo.Commons.Model.Enums;
using Xunit;

namespace WashAndGo.Tests.Commons
{
    public class AutomationJobNameTests
    {
        [Fact]
        public void EveryModeAndScheduleOfThePlanEditorIsNamedFromTheProgramsStringTable()
        {
            // The program's string table, read by key as App reads its merged dictionaries.
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            // Entries are keyed by their x:Key attribute. A duplicate key would make ToDictionary
            // throw.
            var strings = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "English.xaml")).Root.Elements()
                .ToDictionary(e => (string)e.Attribute(x + "Key"), e => e.Value);
            var service = new AutomationService(null, new Language(strings), null, null);

            Assert.Equal("Smart clean - Daily cleaning", service.GenerateJobName(CleaningMode.SmartClean, ScheduleIntervalType.Daily));
            Assert.Equal("Regular - Clean on every start", service.GenerateJobName(CleaningMode.Regular, ScheduleIntervalType.None));
            // Every mode and schedule pair is tried. Output containing "WashAndGo." would be an
            // untranslated key, since the keys the service reads start with it.
            foreach (CleaningMode mode in Enum.GetValues(typeof(CleaningMode)))
                foreach (ScheduleIntervalType schedule in Enum.GetValues(typeof(ScheduleIntervalType)))
                    Assert.DoesNotContain("WashAndGo.", service.GenerateJobName(mode, schedule));
        }
    }
}
