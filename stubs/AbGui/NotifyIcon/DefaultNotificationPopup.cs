// Stand-in for the maker's AbGui library (not in this tree): a plain balloon showing a BalloonModel's text, its button and a close button.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using AbGui.Controls.NotifyIcon;

namespace AbGui.NotifyIcon
{
    public class DefaultNotificationPopup : UserControl
    {
        public DefaultNotificationPopup()
        {
            var close = new Button { Content = "\u00D7", HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (sender, e) => NotificationScheduler.Instance.CloseBalloon();

            var text = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 320, Margin = new Thickness(0, 4, 0, 0) };
            text.SetBinding(TextBlock.TextProperty, nameof(BalloonModel.Text));

            var button = new Button { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            button.SetBinding(ContentProperty, nameof(BalloonModel.ButtonText));
            button.SetBinding(ButtonBase.CommandProperty, nameof(BalloonModel.ButtonCommand));
            button.SetBinding(VisibilityProperty, new Binding(nameof(BalloonModel.IsMainButtonVisible)) { Converter = new BooleanToVisibilityConverter() });

            var stack = new StackPanel();
            stack.Children.Add(close);
            stack.Children.Add(text);
            stack.Children.Add(button);
            Content = new Border
            {
                Background = SystemColors.WindowBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(12),
                Child = stack
            };
        }
    }
}
