/*
 * Shows a vertical list of items in a fixed-height window with the selected item centered under a
 * selector band. Row heights are measured once PART_List has loaded; CalculateControl sizes the
 * control to DisplayedItems rows plus padding, and MoveItems shifts the list's top margin so the
 * selected row sits in the middle. Selection changes come from the mouse wheel, clicking an item,
 * or the MoveUp and MoveDown elements, and pass through ChangeSelectionByIndex, which sets
 * SelectedIndex and SelectedItem together. On layout updates TextBlock_LayoutUpdated repaints the
 * selected row with SelectorForeground and the others with Foreground.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using WashAndGo.Helper;

namespace WashAndGo.View.Controls
{
    /// <summary>
    /// Logique d'interaction pour CenteredItemsScroller.xaml
    /// </summary>
    public partial class CenteredItemsScroller : UserControl
    {
        /// <summary>
        /// Height of the selector band; CalculateControl and SetForeground overwrite it with the
        /// measured row height.
        /// </summary>
        public static readonly DependencyProperty SelectorHeightProperty =
            DependencyProperty.Register(nameof(SelectorHeight), typeof(int), typeof(CenteredItemsScroller), new PropertyMetadata(25));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(CenteredItemsScroller), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Its callback only re-centers the list; SelectedItem follows it only through
        /// ChangeSelectionByIndex, so a value set from outside leaves SelectedItem unchanged.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(CenteredItemsScroller), new PropertyMetadata(0, OnSelectedIndexChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(CenteredItemsScroller), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectorBackgroundProperty =
            DependencyProperty.Register(nameof(SelectorBackground), typeof(Brush), typeof(CenteredItemsScroller), new PropertyMetadata(Brushes.AliceBlue));

        public static readonly DependencyProperty SelectorBorderBrushProperty =
            DependencyProperty.Register(nameof(SelectorBorderBrush), typeof(Brush), typeof(CenteredItemsScroller), new PropertyMetadata(Brushes.CornflowerBlue));

        public static readonly DependencyProperty SelectorBorderThicknessProperty =
            DependencyProperty.Register(nameof(SelectorBorderThickness), typeof(Thickness), typeof(CenteredItemsScroller), new PropertyMetadata(new Thickness(1)));

        public static readonly DependencyProperty SelectorForegroundProperty =
            DependencyProperty.Register(nameof(SelectorForeground), typeof(Brush), typeof(CenteredItemsScroller), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register(nameof(TextStyle), typeof(Style), typeof(CenteredItemsScroller), new PropertyMetadata(null, OnTextStyleChanged));

        /// <summary>
        /// Number of rows the control's height is made to show.
        /// </summary>
        public static readonly DependencyProperty DisplayedItemsProperty =
            DependencyProperty.Register(nameof(DisplayedItems), typeof(int), typeof(CenteredItemsScroller), new PropertyMetadata(5, OnDisplayedItemsChanged));

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(CenteredItemsScroller), new PropertyMetadata(new CornerRadius(0.0)));

        /// <summary>
        /// Tallest item container height seen so far, in whole pixels; it only grows, so a later
        /// list of shorter items keeps the old row height.
        /// </summary>
        private int _itemsHeight = 0;

        public int SelectorHeight
        {
            get => (int)GetValue(SelectorHeightProperty);
            set => SetValue(SelectorHeightProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
        
        public Brush SelectorBackground
        {
            get => (Brush)GetValue(SelectorBackgroundProperty);
            set => SetValue(SelectorBackgroundProperty, value);
        }

        public Brush SelectorBorderBrush
        {
            get => (Brush)GetValue(SelectorBorderBrushProperty);
            set => SetValue(SelectorBorderBrushProperty, value);
        }

        public Thickness SelectorBorderThickness
        {
            get => (Thickness)GetValue(SelectorBorderThicknessProperty);
            set => SetValue(SelectorBorderThicknessProperty, value);
        }

        public Brush SelectorForeground
        {
            get => (Brush)GetValue(SelectorForegroundProperty);
            set => SetValue(SelectorForegroundProperty, value);
        }

        public Style TextStyle
        {
            get => (Style)GetValue(TextStyleProperty);
            set => SetValue(TextStyleProperty, value);
        }

        public int DisplayedItems
        {
            get => (int)GetValue(DisplayedItemsProperty);
            set => SetValue(DisplayedItemsProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public CenteredItemsScroller()
        {
            this.InitializeComponent();

            // Item containers have heights only after the list is loaded, so the first layout pass
            // waits for this event; change callbacks before that find IsLoaded false and do
            // nothing.
            this.PART_List.Loaded += this.OnLoaded;
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CenteredItemsScroller)d).CalculateControl();
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CenteredItemsScroller)d).MoveItems();
        }

        private static void OnTextStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CenteredItemsScroller)d).CalculateControl();
        }

        private static void OnDisplayedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CenteredItemsScroller)d).CalculateControl();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            int offset;

            if(e.Delta < 0)
            {
                // A wheel notch reports a Delta of 120; dividing and rounding toward zero gives
                // whole notches, negated so scrolling down (negative Delta) moves to a later item.
                // Delta -240 gives offset 2, Delta 120 gives -1, and a partial notch such as -60
                // gives 0 and leaves the selection as it is.
                offset = -(int)Math.Ceiling(e.Delta / 120d);
            }
            else
            {
                offset = -(int)Math.Floor(e.Delta / 120d);
            }
            
            this.ChangeSelectionByOffset(offset);

            e.Handled = true;
        }
        
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Marking presses handled stops them from routing further up to ancestors.
            e.Handled = true;
        }

        private void ChangeSelectionByOffset(int offset)
        {
            int newSelected = this.SelectedIndex + offset;

            // Clamped to the first and last item, so a wheel spin past either end stops there
            // instead of being dropped.
            if (newSelected < 0)
            {
                newSelected = 0;
            }
            else if (newSelected >= PART_List.Items.Count)
            {
                newSelected = PART_List.Items.Count - 1;
            }

            ChangeSelectionByIndex(newSelected);
        }

        private void ChangeSelectionByIndex(int index)
        {
            // An index outside the items, as on an empty list, moves nothing.
            if (index < 0 || index >= this.PART_List.Items.Count)
            {
                return;
            }

            this.SelectedIndex = index;
            // Read after SelectedIndex is set, whose callback has already moved the list.
            this.SelectedItem = this.PART_List.Items[this.SelectedIndex];
        }

        /// <summary>
        /// Walks each item container's visual descendants, painting the selected row with
        /// SelectorForeground and the rest with the control's Foreground. It also raises
        /// _itemsHeight and SelectorHeight when a container has grown taller than any seen before.
        /// </summary>
        private void SetForeground()
        {
            if (PART_List.IsLoaded && PART_List.Items != null && PART_List.Items.Count > 0)
            {
                for (int i = 0; i < PART_List.Items.Count; i++)
                {
                    FrameworkElement element = (FrameworkElement)PART_List.ItemContainerGenerator.ContainerFromIndex(i);
                    List<object> controls = this.GetAllChildren(element);

                    if(i == SelectedIndex)
                    {
                        SetForegroundOnControls(controls, SelectorForeground);
                    }
                    else
                    {
                        SetForegroundOnControls(controls, this.Foreground);
                    }

                    if((int)element.ActualHeight > _itemsHeight)
                    {
                        _itemsHeight = (int)element.ActualHeight;

                        SelectorHeight = _itemsHeight;
                    }
                }
            }
        }

        private void SetForegroundOnControls(List<object> elements, Brush foreground)
        {
            foreach(var element in elements)
            {
                SetForegroundOnControl(element, foreground);
            }
        }

        private void SetForegroundOnControl(object element, Brush foreground)
        {
            if(element != null)
            {
                // Only Control and TextBlock elements get a Foreground here; other visuals in the
                // tree are left unchanged.
                if(element is Control)
                {
                    (element as Control).Foreground = foreground;
                }
                else if(element is TextBlock)
                {
                    (element as TextBlock).Foreground = foreground;
                }
            }
        }

        private void MoveItems()
        {
            if (PART_List.IsLoaded && PART_List.Items != null && PART_List.Items.Count > 0)
            {
                // Puts the selected row's center at the control's vertical middle; _itemsHeight /
                // 2 is integer division. With Height 125, rows of 25 and index 2: 62.5 - 50 - 12 =
                // 0.5, so row 2 spans 50.5 to 75.5, centered at 63 against a middle of 62.5, the
                // half pixel coming from the rounded-down half row.
                double offset = (this.Height / 2) - (_itemsHeight * this.SelectedIndex) - (_itemsHeight / 2);

                PART_List.Margin = new Thickness(0, offset, 0, 0);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.CalculateControl();
        }

        /// <summary>
        /// Measures rows, sizes the control, then re-centers; it runs on load, when the items, text
        /// style or displayed count change, and after a click changes the selection.
        /// </summary>
        private void CalculateControl()
        {
            if (PART_List.IsLoaded && PART_List.Items != null && PART_List.Items.Count > 0)
            {
                for (int i = 0; i < PART_List.Items.Count; i++)
                {
                    ContentPresenter contentPresenter = (ContentPresenter)PART_List.ItemContainerGenerator.ContainerFromIndex(i);

                    if(contentPresenter != null)
                    {
                        if ((int)contentPresenter.ActualHeight > _itemsHeight)
                        {
                            _itemsHeight = (int)contentPresenter.ActualHeight;
                        }
                    }
                }

                // For 5 displayed items of 25 pixels with padding 4 at top and 4 at bottom: 25 * 5
                // + 4 + 4 = 133.
                this.Height = (_itemsHeight * this.DisplayedItems) + this.Padding.Top + this.Padding.Bottom;
                this.SelectorHeight = _itemsHeight;

                // Negative horizontal margins stretch the selector band and root across the left
                // and right padding to the control's edges.
                PART_SelectorBorder.Margin = new Thickness(-this.Padding.Left, 0, -this.Padding.Right, 0);
                PART_Root.Margin = new Thickness(-this.Padding.Left, 0, -this.Padding.Right, 0);

                this.MoveItems();
            }
        }

        /// <summary>
        /// Depth-first: each UIElement child is added before its own descendants, and children that
        /// are not UIElements are still searched below.
        /// </summary>
        private List<object> GetAllChildren(DependencyObject parent)
        {
            var allChildren = new List<object>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if(child is UIElement)
                {
                    allChildren.Add(child);
                }

                allChildren.AddRange(GetAllChildren(child));
            }

            return allChildren;
        }

        private void TextBlock_LayoutUpdated(object sender, EventArgs e)
        {
            SetForeground();
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = (TextBlock)sender;

            // IndexOf gives the first equal item, so among duplicate values the earliest one is
            // matched.
            int index = this.PART_List.Items.IndexOf(textBlock.DataContext);

            // Clicking the row already selected flips a ToggleButton ancestor found by
            // ViewHelper.TryFindParent, if there is one, instead of changing the selection.
            if(this.SelectedIndex == index)
            {
                var toggle = ViewHelper.TryFindParent<ToggleButton>(this);

                if (toggle != null)
                {
                    toggle.IsChecked = !toggle.IsChecked;
                }
            }
            else
            {
                this.ChangeSelectionByIndex(index);

                // Recalculated so row height and centering reflect the new selection.
                this.CalculateControl();
            }

            e.Handled = true;
        }

        private void Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if(sender != null)
            {
                MoveUp.Visibility = Visibility.Visible;
                MoveDown.Visibility = Visibility.Visible;
            }
        }

        private void Control_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                // Hidden, unlike Collapsed, keeps the arrows' layout space, so showing and hiding
                // them does not shift the list.
                MoveUp.Visibility = Visibility.Hidden;
                MoveDown.Visibility = Visibility.Hidden;
            }
        }

        private void MoveUp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stays at 0 on the first item; MoveDown below likewise stays on the last.
            int index = this.SelectedIndex == 0 ? 0 : this.SelectedIndex - 1;

            ChangeSelectionByIndex(index);

            this.CalculateControl();
        }

        private void MoveDown_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // On an empty list with the default index 0 this gives 1, which ChangeSelectionByIndex
            // rejects.
            int index = this.PART_List.Items.Count == (this.SelectedIndex + 1) ? this.SelectedIndex : this.SelectedIndex + 1;

            ChangeSelectionByIndex(index);

            this.CalculateControl();
        }
    }
}
