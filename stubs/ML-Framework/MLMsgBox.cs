// Stand-in for the framework's message box: shows a WPF message box and returns its result.
using System.Windows;

namespace ML
{
    public static class MLMsgBox
    {
        public static MessageBoxResult Show(string message)
        {
            return MessageBox.Show(message);
        }

        public static MessageBoxResult Show(string title, string message, MessageBoxButton button = MessageBoxButton.OK)
        {
            return MessageBox.Show(message, title, button);
        }

        public static MessageBoxResult Show(string title, string message, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(message, title, button, (System.Windows.MessageBoxImage)image);
        }

        public static MessageBoxResult Show(string title, string message, MessageBoxType type)
        {
            return MessageBox.Show(message, title, MessageBoxButton.OK, (System.Windows.MessageBoxImage)type);
        }
    }

    public enum MessageBoxImage
    {
        Error = System.Windows.MessageBoxImage.Error,
        Question = System.Windows.MessageBoxImage.Question
    }

    public enum MessageBoxType
    {
        Error = System.Windows.MessageBoxImage.Error
    }
}
