using System;
using System.Windows;
using System.Windows.Controls;
using MessageBoxHelper;

namespace WashAndGo.View.Dialogs
{
    /// <summary>
    /// The program's message box: a message, an optional question, an icon and the given buttons;
    /// a custom button runs its callback, whose answer closes the dialog.
    /// </summary>
    public partial class GeneralDialog : Window
    {
        public GeneralDialog(MessageBoxButton buttons, MessageBoxFlag flags)
        {
            InitializeComponent();
            Flags = flags;
            // Buttons are added on Loaded, so CustomCaption and CustomCallback set after
            // construction, but before the window loads, are still used.
            Loaded += (sender, e) => AddButtons(buttons);
        }

        public MessageBoxFlag Flags { get; }

        public string Message
        {
            get => MessageText.Text;
            set => MessageText.Text = value;
        }

        public string Question
        {
            get => QuestionText.Text;
            set => QuestionText.Text = value;
        }

        public string CustomCaption { get; set; }

        public Func<bool?> CustomCallback { get; set; }

        /// <summary>
        /// Hides Window.Icon; the value goes to the presenter in the content, not to the base Icon
        /// property.
        /// </summary>
        public new object Icon
        {
            get => IconPresenter.Content;
            set => IconPresenter.Content = value;
        }

        private void AddButtons(MessageBoxButton buttons)
        {
            // The custom button needs both a caption and a callback, and it always comes first in
            // the panel.
            if (!string.IsNullOrEmpty(CustomCaption) && CustomCallback != null)
            {
                AddButton(CustomCaption, CustomCallback);
            }
            if (buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel)
            {
                AddButton(nameof(MessageBoxResult.Yes), () => true);
                AddButton(nameof(MessageBoxResult.No), () => false);
            }
            else
            {
                // Every other value, including OK, gets a single OK button.
                AddButton(nameof(MessageBoxResult.OK), () => true);
            }
            if (buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel)
            {
                // Cancel answers null, which closes the window without setting DialogResult.
                AddButton(nameof(MessageBoxResult.Cancel), () => null);
            }
        }

        private void AddButton(string caption, Func<bool?> answer)
        {
            var button = new Button { Content = caption, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            button.Click += (sender, e) =>
            {
                var result = answer();
                if (result.HasValue)
                {
                    // Setting DialogResult closes a window opened with ShowDialog; on a window
                    // opened with Show it throws InvalidOperationException.
                    DialogResult = result;
                }
                else
                {
                    Close();
                }
            };
            ButtonPanel.Children.Add(button);
        }
    }
}
