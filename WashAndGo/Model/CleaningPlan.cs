/*
 * Pairs automation settings with an active flag and an optional next job run time.
 */
using System;
using WashAndGo.Commons.Model.Storage.v2;

namespace WashAndGo.Model
{
    public class CleaningPlan
    {
        public AutomationSettings AutomationSettings { get; set; }

        public bool IsActive { get; set; }

        public DateTime? JobNextRunTime { get; set; }
    }
}
