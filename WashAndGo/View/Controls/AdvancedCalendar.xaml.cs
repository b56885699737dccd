/*
 * Keeps a date picker's three string lists (day numbers, localized month names, years) and their
 * selected indices in step with a nullable SelectedDate. A change to any index updates the private
 * day, month and year fields, rebuilds the day list for that month's length, and writes
 * SelectedDate back while _lockSelectedDate is set. A SelectedDate written from outside goes the
 * other way through DateToIndices, which sets all three indices. Index setters fire their own
 * change handlers, so one change re-enters the others; fields are always written before an index
 * so every nested handler builds its date from consistent values.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using AbDefault;
using AbLanguage.Model;

namespace WashAndGo.View.Controls
{
    public class AdvancedCalendar : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty DaysProperty =
            DependencyProperty.Register("Days", typeof(ObservableCollection<string>), typeof(AdvancedCalendar),
                new PropertyMetadata(new ObservableCollection<string>()));

        public static readonly DependencyProperty MonthsProperty =
            DependencyProperty.Register("Months", typeof(ObservableCollection<string>), typeof(AdvancedCalendar),
                new PropertyMetadata(new ObservableCollection<string>()));

        public static readonly DependencyProperty YearsProperty =
            DependencyProperty.Register("Years", typeof(ObservableCollection<string>), typeof(AdvancedCalendar),
                new PropertyMetadata(new ObservableCollection<string>()));

        /// <summary>
        /// The default DateTime.Now is read once, when the property is registered, so every
        /// calendar starts from that same moment rather than its own creation time; since the
        /// default is not null, the constructor takes its HasValue branch.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(AdvancedCalendar),
                new PropertyMetadata(DateTime.Now, OnSelectedDateChanged));

        public static readonly DependencyProperty SelectedMonthIndexProperty =
            DependencyProperty.Register("SelectedMonthIndex", typeof(int), typeof(AdvancedCalendar),
                new PropertyMetadata(0, OnSelectedMonthIndexChanged));

        public static readonly DependencyProperty SelectedDayIndexProperty =
            DependencyProperty.Register("SelectedDayIndex", typeof(int), typeof(AdvancedCalendar),
                new PropertyMetadata(0, OnSelectedDayIndexChanged));

        public static readonly DependencyProperty SelectedYearIndexProperty =
            DependencyProperty.Register("SelectedYearIndex", typeof(int), typeof(AdvancedCalendar),
                new PropertyMetadata(0, OnSelectedYearIndexChanged));

        /// <summary>
        /// Day, month (1 to 12) and year that GetSelectedDate builds the date from; the handlers
        /// and DateToIndices set these before touching any index so nested handlers see the new
        /// values.
        /// </summary>
        private int _selectedDay;
        private int _selectedMonth;
        private int _selectedYear;

        /// <summary>
        /// Index handlers set this before they write SelectedDate, so OnSelectedDateChanged does
        /// not rebuild indices from a date they just produced. It is cleared after every date
        /// change, and by the handler after its write, also when the date stayed the same.
        /// </summary>
        private bool _lockSelectedDate;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<string> Days
        {
            get => (ObservableCollection<string>)GetValue(DaysProperty);
            set => SetValue(DaysProperty, value);
        }

        public ObservableCollection<string> Months
        {
            get => (ObservableCollection<string>)GetValue(MonthsProperty);
            set => SetValue(MonthsProperty, value);
        }
        
        public ObservableCollection<string> Years
        {
            get => (ObservableCollection<string>)GetValue(YearsProperty);
            set => SetValue(YearsProperty, value);
        }

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public int SelectedMonthIndex
        {
            get => (int)GetValue(SelectedMonthIndexProperty);
            set => SetValue(SelectedMonthIndexProperty, value);
        }

        public int SelectedDayIndex
        {
            get => (int)GetValue(SelectedDayIndexProperty);
            set => SetValue(SelectedDayIndexProperty, value);
        }

        public int SelectedYearIndex
        {
            get => (int)GetValue(SelectedYearIndexProperty);
            set => SetValue(SelectedYearIndexProperty, value);
        }

        public AdvancedCalendar()
        {
            _selectedDay = DateTime.Now.Day;
            _selectedMonth = DateTime.Now.Month;
            _selectedYear = DateTime.Now.Year;

            // Each calendar fills its own lists; the registered defaults are one instance for all.
            Months = new ObservableCollection<string>();
            Years = new ObservableCollection<string>();

            AbstractApplication.Language.LanguageChanged += OnLanguageChanged;

            this.CreateMonths();

            if (this.SelectedDate.HasValue)
            {
                _selectedYear = this.SelectedDate.Value.Year;
                // Years must be filled before DateToIndices looks the year up; otherwise IndexOf
                // gives -1 and the year handler rebuilds the list.
                this.CreateYears(_selectedYear);
                this.DateToIndices();
            }
            else
            {
                var yearNow = DateTime.Now.Year;
                var monthNow = DateTime.Now.Month;

                CreateYears(yearNow);
                CreateDays(yearNow, monthNow);

                // Indices are zero-based: day 15 is index 14 and month 3 is index 2.
                SelectedDayIndex = _selectedDay - 1;
                SelectedMonthIndex = _selectedMonth - 1;
                SelectedYearIndex = Years.IndexOf($"{_selectedYear}");
            }
        }

        /// <summary>
        /// A null date leaves the indices and lists as they are.
        /// </summary>
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (AdvancedCalendar)d;
            
            if (!calendar._lockSelectedDate && calendar.SelectedDate.HasValue)
            {
                calendar.DateToIndices();
            }

            calendar._lockSelectedDate = false;
        }

        private static void OnSelectedMonthIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (AdvancedCalendar)d;

            // Set before CreateDays so that, if the clamp there moves SelectedDayIndex, the nested
            // day handler builds its date with the new month.
            calendar._selectedMonth = (int)e.NewValue + 1;
            
            // Worked case: day 31 and the month index changed to 1 (February, non-leap year) gives
            // 28 days; CreateDays clamps the day to 28 and sets SelectedDayIndex 27, whose handler
            // writes February 28.
            calendar.CreateDays(calendar._selectedYear, calendar._selectedMonth);

            calendar._lockSelectedDate = true;
            
            calendar.SelectedDate = calendar.GetSelectedDate();
            calendar._lockSelectedDate = false;

            // Re-asserts the day index after a possible clamp; if the value did not change, the
            // property system raises no callback.
            calendar.SelectedDayIndex = calendar._selectedDay - 1;
        }

        private static void OnSelectedDayIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (AdvancedCalendar)d;

            // The day is read from the list text, so the new index must lie within the current
            // Days list.
            calendar._selectedDay = int.Parse(calendar.Days[(int)e.NewValue]);

            calendar._lockSelectedDate = true;
            
            calendar.SelectedDate = calendar.GetSelectedDate();
            calendar._lockSelectedDate = false;
        }

        private static void OnSelectedYearIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (AdvancedCalendar)d;

            // -1 is what Years.IndexOf gives when the year is not listed. The list is rebuilt
            // starting at the selected date's year, and that year is selected in it.
            if ((int)e.NewValue == -1)
            {
                var year = calendar.SelectedDate.Value.Year;
                
                calendar.CreateYears(year);

                calendar._selectedYear = year;
                // Setting the index re-enters this handler with a valid index, which parses the
                // year and writes the date before this call continues.
                calendar.SelectedYearIndex = calendar.Years.IndexOf($"{year}");
            }
            else
            {
                calendar._selectedYear = int.Parse(calendar.Years[(int)e.NewValue]);
            }

            // Rebuilt because a month's length can depend on the year: February has 29 days in a
            // leap year and 28 otherwise.
            calendar.CreateDays(calendar._selectedYear, calendar._selectedMonth);

            calendar._lockSelectedDate = true;
            
            calendar.SelectedDate = calendar.GetSelectedDate();
            calendar._lockSelectedDate = false;

            calendar.SelectedDayIndex = calendar._selectedDay - 1;
        }

        /// <summary>
        /// Copies the date into the fields, rebuilds the days, then sets the three indices; each
        /// index handler rewrites SelectedDate under the lock with the same values. A year missing
        /// from Years gives index -1, which makes the year handler rebuild the list around it.
        /// </summary>
        private void DateToIndices()
        {
            _selectedDay = this.SelectedDate.Value.Day;
            _selectedMonth = this.SelectedDate.Value.Month;
            _selectedYear = this.SelectedDate.Value.Year;

            CreateDays(_selectedYear, _selectedMonth);

            SelectedDayIndex = _selectedDay - 1;
            SelectedMonthIndex = _selectedMonth - 1;
            SelectedYearIndex = Years.IndexOf($"{_selectedYear}");
        }

        /// <summary>
        /// The argument is not read; month names come from this control's Language property.
        /// </summary>
        private void OnLanguageChanged(LanguageMeta newLanguage)
        {
            CreateMonths();
        }

        /// <summary>
        /// A new collection is assigned on each call, so bindings to Days see the property itself
        /// change rather than item changes. A remembered day past the month's end is clamped to the
        /// last day and the day index moved, so GetSelectedDate never gets a day the month lacks:
        /// day 31 with April becomes 30.
        /// </summary>
        private void CreateDays(int year, int month)
        {
            Days = new ObservableCollection<string>();

            for (int i = 1; i < DateTime.DaysInMonth(year, month) + 1; i++)
            {
                Days.Add($"{i}");
            }

            if (_selectedDay > (Days.Count))
            {
                _selectedDay = (Days.Count);

                SelectedDayIndex = _selectedDay - 1;
            }
        }

        private void CreateMonths()
        {
            Months.Clear();

            for (int i = 1; i < 13; i++)
            {
                // GetMonthName takes 1 to 12; names follow the culture equivalent to this
                // control's Language.
                Months.Add(this.Language.GetEquivalentCulture().DateTimeFormat.GetMonthName(i));
            }
        }

        private void CreateYears(int year)
        {
            Years.Clear();

            var now = DateTime.Now.Year;
            // The list runs from the given year to two years past the later of it and the current
            // year. If the current year is four after the given one, offset is 3 + 4 = 7, listing
            // the given year up to the current year plus two; a given year equal to or after the
            // current one lists only it and the next two.
            var offset = 3 + (now > year ? now - year : 0);

            for (int i = year; i < year + offset; i++)
            {
                Years.Add($"{i}");
            }
        }

        /// <summary>
        /// The DateTime constructor rejects a day beyond the month; every index handler runs
        /// CreateDays' clamp before reaching this.
        /// </summary>
        private DateTime? GetSelectedDate()
        {
            return new DateTime(_selectedYear, _selectedMonth, _selectedDay);
        }

        /// <summary>
        /// With no argument, the calling member's name is used as the property name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
