/*
 * Tracks a bindable whole-number percentage of CurrentValue against MAX_Value, recomputing
 * Progress whenever CurrentValue is set.
 */
using AbCommons.ViewModels;
using FusionGlobal.Enums;
using System;

namespace FusionGlobal.Models
{
    public class ScanProgress : BaseViewModel
    {

        /// <summary>
        /// This field is public, so writes made directly to it bypass SetProperty and raise no
        /// notification.
        /// </summary>
        public int _max_Value = 0;
        public int MAX_Value { get
            {
                return _max_Value;
            }
            set
            {
                SetProperty(ref _max_Value, value);
            }
        }

        private int _currentValue = 0;

        /*
         * ScanProgress is calculated by taking the number of files as 100%.
         */
        public int CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                SetProperty(ref _currentValue, value);
                // Progress is recomputed only here, so changing MAX_Value alone leaves Progress
                // unchanged until the next CurrentValue update.
                Progress = CalculateProgress();
            }
        }
        private int _progress;
        public int Progress
        {
            get
            {
                return _progress;
            }
            private set
            {
                SetProperty(ref _progress, value);
            }
        }


        /// <summary>
        /// Uses decimal math and rounds down: with MAX_Value 3 and a current value of 2, 100/3
        /// times 2 is about 66.67, which gives 66. A zero maximum yields 0 instead of dividing by
        /// zero. Values above the maximum are not clamped, so 4 of 3 gives 133.
        /// </summary>
        private int CalculateProgress()
        {
            if (MAX_Value == 0)
            {
                return 0;
            }
            return (int)Math.Floor(100m / MAX_Value * _currentValue);
        }
    }
}
