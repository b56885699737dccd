/*
 * Shows scan progress: translated labels, the current application, counters for files, registry
 * entries, traces and size, and a running indicator. CheckedCount sets a target count. A
 * System.Timers.Timer then moves the displayed count toward that target in steps of one fiftieth
 * of the gap, ticking every 20 ms while a gap remains and every 200 ms once it is closed. Each new
 * value is written with group separators through the Dispatcher. While IsRunning is true the timer
 * leaves the count untouched.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace WashAndGo.Controls
{
    /// <summary>
    /// Interaktionslogik für SearchStatus.xaml
    /// </summary>
    public partial class SearchStatus
    {
        #region constructor

        public SearchStatus()
        {
            InitializeComponent();
            AbDefault.AbstractApplication.Language.LanguageChanged += ((e) =>
            {
                setLang();
            });
            setLang();

            // The timer runs from construction onward; its Elapsed handler fires on a thread-pool
            // thread, not on the UI thread.
            _timer = new Timer(LONG_INTERVAL);
            _timer.Elapsed += UpdateCount;
            _timer.Start();
        }

        /// <summary>
        /// Stopping the timer and unhooking the handler ends the ticks once the control is
        /// finalized.
        /// </summary>
        ~SearchStatus()
        {
            _timer.Stop();
            _timer.Elapsed -= UpdateCount;
        }

        #endregion

        #region methods

        private void UpdateCount(object sender, ElapsedEventArgs e)
        {
            // The timer runs on a pool thread; the control is read on its own thread.
            if (Dispatcher.Invoke(() => IsRunning))
                return;
            // Once the target is reached, ticks fall back to the slow interval.
            if (_checkedCount == _displayedCount)
            {
                if (_timer.Interval < LONG_INTERVAL)
                {
                    _timer.Interval = LONG_INTERVAL;
                }

                return;
            }
            // A gap remains, so ticks switch to 20 ms until it closes.
            if (_timer.Interval >= LONG_INTERVAL)
            {
                _timer.Interval = SHORT_INTERVAL;
            }
            // Integer division: a gap below 5,000 gives an adder between -99 and 99 and snaps
            // straight to the target. A gap of 100,000 gives an adder of 2,000, so the shown count
            // grows by 2,000 on each tick.
            var adder = (_checkedCount - _displayedCount) / 50;
            if (adder is > -100 and < 100)
            {
                _displayedCount = _checkedCount;
            }
            else if (Math.Max(_checkedCount - _displayedCount, _displayedCount - _checkedCount) > 300000L)
            {
                _displayedCount = _checkedCount;
            }
            else
            {
                _displayedCount += adder;
            }
            ShowDisplayedText(_displayedCount);
        }

        private void ShowDisplayedText(long displayedCount)
        {
            // Invoke blocks the timer thread until the text block has been written on the UI
            // thread.
            Dispatcher.Invoke(() =>
            {
                m_checkedCount.Text = string.Format("{0:N0}", displayedCount);
            });
        }

        /// <summary>
        /// Translation errors are swallowed, so labels keep their previous text.
        /// </summary>
        private void setLang()
        {
            try
            {
                m_scanningText.Text = App.Settings.GetTranslatedString("searchstatus.scanning.text");
                m_filesChecked.Text = App.Settings.GetTranslatedString("searchstatus.files.checked");
                m_tracesText.Text = App.Settings.GetTranslatedString("searchstatus.traces.text");
                m_filesText.Text = App.Settings.GetTranslatedString("searchstatus.files.text.2");
                m_registryEntriesText.Text = App.Settings.GetTranslatedString("searchstatus.registryEntries.text");
            }
            catch
            {

            }
        }
        #endregion

        #region members
        /// <summary>
        /// The value currently shown while the count animates; only UpdateCount moves it.
        /// </summary>
        private long _displayedCount;
        /// <summary>
        /// The target set by CheckedCount, toward which the shown value moves.
        /// </summary>
        private long _checkedCount;
        private readonly Timer _timer;

        #endregion

        #region properties

        /// <summary>
        /// Timer intervals in milliseconds.
        /// </summary>
        private const double LONG_INTERVAL = 200;
        private const double SHORT_INTERVAL = 20;

        public string CurrentApplication
        {
            get { return m_currentApplication.Text; }
            set { m_currentApplication.Text = value; }
        }

        public long CheckedCount
        {
            // Parses the shown text, not the target, so while the count animates it returns the
            // intermediate value.
            get
            {
                try
                {
                    return System.Int64.Parse(m_checkedCount.Text);
                }
                catch
                {
                    // The shown count may carry group separators, e.g. "1,234".
                    return System.Int64.Parse(m_checkedCount.Text, System.Globalization.NumberStyles.Number);
                }
            }
            set
            {
                _checkedCount = value;
                // The text jumps straight to the raw target, but _displayedCount keeps its old
                // value, so the next ticks step the shown text from there toward the target.
                m_checkedCount.Text = value.ToString();
            }
        }

        public string Files
        {
            get { return m_files.Text; }
            set
            {
                m_files.Text = value;
                // Rewrites the current count with group separators whenever the file counter
                // changes.
                ShowDisplayedText(CheckedCount);
            }
        }

        public string RegistryEntries
        {
            get { return m_registryEntries.Text; }
            set { m_registryEntries.Text = value; }
        }

        public string Traces
        {
            get { return m_traces.Text; }
            set { m_traces.Text = value; }
        }

        public string Size
        {
            get { return m_size.Text; }
            set { m_size.Text = value; }
        }

        /// <summary>
        /// Kept only as the visibility of the running indicator.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return m_running.Visibility == Visibility.Visible;
            }
            set
            {
                m_running.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion
    }
}
