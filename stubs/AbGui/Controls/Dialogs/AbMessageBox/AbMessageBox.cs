// Stand-in for the maker's AbGui library (not in this tree): shows content with the given buttons in a plain window, or in a registered AbMessageBoxPanel, and calls back with the result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AbGui.Controls.Dialogs.AbMessageBox.View;

namespace AbGui.Controls.Dialogs.AbMessageBox
{
    public static class AbMessageBox
    {
        /// <summary>
        /// Panels inside views in which a message box can be shown by the panel's name.
        /// </summary>
        public static List<AbMessageBoxPanel> CustomAddedMessageBoxPanels { get; } = new List<AbMessageBoxPanel>();

        /// <summary>
        /// Shows content with the buttons, in the registered panel named panelId or else in a
        /// modal window, and calls callback once with the result (None when the window is closed).
        /// Content that reports its result itself (IAbMessageBoxResultCommand, as the content or
        /// its DataContext) closes the box with that result and, with buttonsFromContent, brings
        /// its own buttons.
        /// </summary>
        public static void ShowInternal(object content, string title = null, MessageBoxButton buttons = MessageBoxButton.OK,
            string okButtonText = null, string cancelButtonText = null, string yesButtonText = null, string noButtonText = null,
            bool topmost = false, Window owner = null, Action<MessageBoxResult> callback = null, bool buttonsFromContent = true,
            string panelId = null)
        {
            var panel = panelId == null ? null : CustomAddedMessageBoxPanels.FirstOrDefault(p => p.Name == panelId);
            var resultCommand = content as IAbMessageBoxResultCommand ?? (content as FrameworkElement)?.DataContext as IAbMessageBoxResultCommand;
            Window window = null;
            ButtonClicked reported = null;
            var answered = false;

            void Answer(MessageBoxResult result)
            {
                if (answered)
                    return;
                answered = true;
                if (resultCommand != null)
                    resultCommand.ButtonClicked -= reported;
                if (panel != null)
                    panel.Content = null;
                else if (window.IsVisible)
                    window.Close();
                callback?.Invoke(result);
            }

            var body = new DockPanel { Margin = new Thickness(12) };
            if (resultCommand == null || !buttonsFromContent)
            {
                var buttonBar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
                foreach (var choice in Choices(buttons))
                {
                    var text = choice == MessageBoxResult.OK ? okButtonText : choice == MessageBoxResult.Cancel ? cancelButtonText : choice == MessageBoxResult.Yes ? yesButtonText : noButtonText;
                    var button = new Button { Content = text ?? choice.ToString(), MinWidth = 75, Margin = new Thickness(6, 0, 0, 0) };
                    button.Click += (sender, e) => Answer(choice);
                    buttonBar.Children.Add(button);
                }
                DockPanel.SetDock(buttonBar, Dock.Bottom);
                body.Children.Add(buttonBar);
            }
            body.Children.Add(new ContentControl { Content = content });

            if (resultCommand != null)
            {
                reported = (sender, e) => Answer(e.Result);
                resultCommand.ButtonClicked += reported;
            }

            if (panel != null)
            {
                panel.Content = body;
                return;
            }

            window = new Window
            {
                Title = title,
                Content = body,
                Owner = owner,
                Topmost = topmost,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
            };
            window.Closed += (sender, e) => Answer(MessageBoxResult.None);
            window.ShowDialog();
        }

        private static MessageBoxResult[] Choices(MessageBoxButton buttons)
        {
            switch (buttons)
            {
                case MessageBoxButton.OKCancel:
                    return new[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                case MessageBoxButton.YesNo:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No };
                case MessageBoxButton.YesNoCancel:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                default:
                    return new[] { MessageBoxResult.OK };
            }
        }
    }
}
