using System;
using System.Collections.Generic;

namespace AD9914.Dialogs
{
    public enum FileDialogPurpose
    {
        Open,
        Save
    }

    /// <summary>
    /// What a file dialog is for and what it starts with.
    /// </summary>
    public class FileDialogArgs
    {
        public FileDialogArgs(FileDialogPurpose purpose, string title, string filter, string initialDirectory, string fileName)
        {
            Purpose = purpose;
            Title = title;
            Filter = filter;
            InitialDirectory = initialDirectory;
            FileName = fileName;
        }

        public FileDialogPurpose Purpose { get; private set; }
        public string Title { get; private set; }
        public string Filter { get; private set; }
        public string InitialDirectory { get; private set; }
        public string FileName { get; private set; }
    }

    /// <summary>
    /// Hands file dialog requests from view models to the window that shows them; the answer is
    /// the chosen files, empty when the dialog was cancelled.
    /// </summary>
    public class FileDialogMediator
    {
        private readonly Func<FileDialogArgs, IEnumerable<string>> _dialogRequest;

        public FileDialogMediator(Func<FileDialogArgs, IEnumerable<string>> dialogRequest)
        {
            _dialogRequest = dialogRequest;
        }

        public IEnumerable<string> ShowFileDialog(FileDialogArgs args)
        {
            return _dialogRequest(args);
        }
    }
}
