/*
 * Pairs a command with a name, menu text and an icon for menu or toolbar binding. One constructor
 * takes a ready ImageSource. The other loads the icon from an application resource URI, and leaves
 * ImageSource null when the URI is null or empty.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;

using AD9914.Commands;

namespace AD9914.ViewModels
{
    public class CommandViewModel : Models.ModelBase
    {
        public CommandViewModel(ICommand command, string name, string description, string menuText, ImageSource imageSource)
            : base(name, description)
        {
            Command = command;
            MenuText = menuText;
            ImageSource = imageSource;
        }

        public CommandViewModel(ICommand command, string name, string description, string menuText, string imageUri)
            : base(name, description)
        {
            Command = command;
            MenuText = menuText;
            if (!string.IsNullOrEmpty(imageUri))
            {
                Uri uri;
                if (imageUri.Contains("pack://"))
                {
                    uri = new Uri(imageUri);
                }
                else
                {
                    uri = new Uri(imageUri, UriKind.Relative);
                }
                ImageSource = BitmapFrame.Create(Application.GetResourceStream(uri).Stream);
            }
        }

        public string MenuText { get; private set; }
        public ICommand Command { get; private set; }
        public ImageSource ImageSource { get; private set; }
    }
}
