// Stand-in for the Windows API Code Pack's folder dialog, which no package registry here serves.
// It holds only the members that MainWindow calls and hands on to WPF's own folder picker.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public bool Multiselect { get; set; }
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            var dialog = new OpenFolderDialog
            {
                Title = Title,
                InitialDirectory = InitialDirectory,
                Multiselect = Multiselect
            };
            if (dialog.ShowDialog() == true)
            {
                FileName = dialog.FolderName;
                return CommonFileDialogResult.Ok;
            }
            return CommonFileDialogResult.Cancel;
        }
    }
}
