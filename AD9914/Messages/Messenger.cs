using System;
using System.Windows;

namespace AD9914.Messages
{
    /// <summary>
    /// What a message box shows and how it answers by default.
    /// </summary>
    public class MessageBoxParameters
    {
        public MessageBoxParameters(string messageBoxText, MessageBoxButton button, MessageBoxImage icon,
            MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            MessageBoxText = messageBoxText;
            Button = button;
            Icon = icon;
            DefaultResult = defaultResult;
            Options = options;
        }

        public string MessageBoxText { get; private set; }
        public MessageBoxButton Button { get; private set; }
        public MessageBoxImage Icon { get; private set; }
        public MessageBoxResult DefaultResult { get; private set; }
        public MessageBoxOptions Options { get; private set; }
    }

    /// <summary>
    /// Lets view models ask for a message box without knowing the window that shows it; the window
    /// sets MessageDelegate. With no delegate set, the default result is the answer.
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger _defaultMessenger = new Messenger();

        public static Messenger DefaultMessenger
        {
            get { return _defaultMessenger; }
        }

        public Func<MessageBoxParameters, MessageBoxResult> MessageDelegate { get; set; }

        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            return (MessageDelegate != null) ? MessageDelegate(parameters) : parameters.DefaultResult;
        }
    }
}
