/*
 * A toggle button that hosts a popup named PART_Popup and exposes a nullable SelectedDate and a
 * CornerRadius for its template to bind. Each time the popup opens, a wheel handler is attached. A
 * wheel event arriving while the mouse is not directly over the popup closes the popup and
 * detaches the handler, so scrolling elsewhere dismisses the picker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WashAndGo.View.Controls
{
    public partial class ScrollableDatePicker : ToggleButton
    {
        #region Properties
        /// <summary>
        /// The DateTime.Now default is evaluated once when the property is registered, so every
        /// instance shares that single startup time as its default rather than the current time.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(ScrollableDatePicker), new PropertyMetadata(DateTime.Now));
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ScrollableDatePicker), new PropertyMetadata(new CornerRadius(0)));
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        #endregion

        public ScrollableDatePicker()
        {
            InitializeComponent();
            this.PART_Popup.Opened += PART_Popup_Opened;
        }

        /// <summary>
        /// Attaches the wheel handler on every opening, once, however the popup was closed before;
        /// only OnMouseWheel detaches it.
        /// </summary>
        private void PART_Popup_Opened(object sender, System.EventArgs e)
        {
            this.MouseWheel -= OnMouseWheel;
            this.MouseWheel += OnMouseWheel;
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            this.OnPreviewMouseWheel(e);
            if (!this.PART_Popup.IsMouseDirectlyOver)
            {
                this.MouseWheel -= OnMouseWheel;
                this.PART_Popup.IsOpen = false;
            }
        }
    }
}
