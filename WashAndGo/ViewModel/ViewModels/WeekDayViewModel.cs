/*
 * Holds one weekday and whether automation runs on it. Both values are stored through the base
 * class's SetProperty, so list items can be toggled in place.
 */
using System;
using AbCommons.ViewModels;

namespace WashAndGo.ViewModel.ViewModels
{
    public class WeekDayViewModel : BaseViewModel
    {
        private DayOfWeek _dayOfWeek;
        private bool _isActive;

        /// <summary>
        /// Day of the week
        /// </summary>
        public DayOfWeek DayOfWeek
        {
            get => _dayOfWeek;
            set => SetProperty(ref _dayOfWeek, value);
        }

        /// <summary>
        /// True if automation is active on that day
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public WeekDayViewModel(DayOfWeek dayOfWeek, bool isActive)
        {
            // Assigning through the properties means the constructor also goes through SetProperty
            // instead of setting the fields directly.
            DayOfWeek = dayOfWeek;
            IsActive = isActive;
        }

        public override string ToString()
        {
            // Example: Monday with IsActive set gives "Monday IsActive: True".
            return $"{DayOfWeek} IsActive: {IsActive}";
        }
    }
}
