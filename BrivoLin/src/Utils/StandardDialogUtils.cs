/*
 * Lets a view model open the standard file, folder and message dialogs through bindings. Setting
 * ShowOpenFileDialog, ShowSaveFileDialog, ShowOpenFolderDialog or ShowMessageBox to true runs that
 * dialog synchronously inside the property's change callback. The callback then writes ResultPath
 * and Cancelled, or Result, back through this control, reading Title, FileFilter, InitialPath,
 * CheckFileExists, Message and Buttons as inputs at that moment. A callback runs only when a value
 * changes, and the false value does nothing, so a flag left true must return to false before it
 * can open another dialog. The two file dialogs share OnShowDialog.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace BrivoLin.Utils
{
    /// <summary>
    /// Use standart OpenFileDialog or MessageBox in MVVM applications
    /// </summary>
    public class StandardDialogUtils : Control
    {
        public StandardDialogUtils()
        {
            // This equals the registered default, so the change callback does not run and no
            // dialog opens.
            this.ShowOpenFileDialog = false;
        }

        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register("Buttons", typeof(MessageBoxButton), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(MessageBoxButton.OK));

        public MessageBoxButton Buttons
        {
            get => (MessageBoxButton)GetValue(ButtonsProperty);
            set => SetValue(ButtonsProperty, value);
        }

        /// <summary>
        /// Starts true, so Cancelled reads as cancelled until a dialog has returned a choice.
        /// </summary>
        public static readonly DependencyProperty CancelledProperty =
            DependencyProperty.Register("Cancelled", typeof(bool), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(true));

        public bool Cancelled
        {
            get => (bool)GetValue(CancelledProperty);
            set => SetValue(CancelledProperty, value);
        }

        public static readonly DependencyProperty CheckFileExistsProperty =
            DependencyProperty.Register("CheckFileExists", typeof(bool), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(true));

        public bool CheckFileExists
        {
            get => (bool)GetValue(CheckFileExistsProperty);
            set => SetValue(CheckFileExistsProperty, value);
        }

        /// <summary>
        /// Passed unchanged to the file dialog's Filter, so it must use that description|pattern
        /// form, such as Text files|*.txt.
        /// </summary>
        public static readonly DependencyProperty FileFilterProperty =
            DependencyProperty.Register("FileFilter", typeof(string), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(string.Empty));

        public string FileFilter
        {
            get => (string)GetValue(FileFilterProperty);
            set => SetValue(FileFilterProperty, value);
        }

        public static readonly DependencyProperty InitialPathProperty =
            DependencyProperty.Register("InitialPath", typeof(string), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(string.Empty));

        public string InitialPath
        {
            get => (string)GetValue(InitialPathProperty);
            set => SetValue(InitialPathProperty, value);
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(string.Empty));

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        /// <summary>
        /// Reads OK until a message box has been shown.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register("Result", typeof(MessageBoxResult), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(MessageBoxResult.OK));

        public MessageBoxResult Result
        {
            get => (MessageBoxResult)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        /// <summary>
        /// Written only when the user confirms a choice; a cancelled dialog leaves the previous
        /// path in place.
        /// </summary>
        public static readonly DependencyProperty ResultPathProperty =
            DependencyProperty.Register("ResultPath", typeof(string), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(string.Empty));

        public string ResultPath
        {
            get => (string)GetValue(ResultPathProperty);
            set => SetValue(ResultPathProperty, value);
        }

        public static readonly DependencyProperty ShowMessageBoxProperty =
            DependencyProperty.Register("ShowMessageBox", typeof(bool), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnShowMessageBoxPropertyChanged)));

        public bool ShowMessageBox
        {
            get => (bool)GetValue(ShowMessageBoxProperty);
            set => SetValue(ShowMessageBoxProperty, value);
        }

        public static readonly DependencyProperty ShowOpenFileDialogProperty =
            DependencyProperty.Register("ShowOpenFileDialog", typeof(bool), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnShowOpenFileDialogPropertyChanged)));

        public bool ShowOpenFileDialog
        {
            get => (bool)GetValue(ShowOpenFileDialogProperty);
            set => SetValue(ShowOpenFileDialogProperty, value);
        }

        public static readonly DependencyProperty ShowSaveFileDialogProperty =
            DependencyProperty.Register("ShowSaveFileDialog", typeof(bool), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnShowSaveFileDialogPropertyChanged)));

        public bool ShowSaveFileDialog
        {
            get => (bool)GetValue(ShowSaveFileDialogProperty);
            set => SetValue(ShowSaveFileDialogProperty, value);
        }

        public static readonly DependencyProperty ShowOpenFolderDialogProperty =
            DependencyProperty.Register("ShowOpenFolderDialog", typeof(bool), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnShowOpenFolderDialogPropertyChanged)));

        public bool ShowOpenFolderDialog
        {
            get => (bool)GetValue(ShowOpenFolderDialogProperty);
            set => SetValue(ShowOpenFolderDialogProperty, value);
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(StandardDialogUtils), new FrameworkPropertyMetadata(string.Empty));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        static void OnShowOpenFileDialogPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var stdDlgMan = source as StandardDialogUtils;

            // Only the change to true opens a dialog; resetting the flag to false returns here.
            if (!(bool)e.NewValue)
                return;

            var openFileDialog = new OpenFileDialog();
            StandardDialogUtils.OnShowDialog(stdDlgMan, openFileDialog);
        }

        static void OnShowSaveFileDialogPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var stdDlgMan = source as StandardDialogUtils;

            if (!(bool)e.NewValue)
                return;

            var saveFileDialog = new SaveFileDialog();
            StandardDialogUtils.OnShowDialog(stdDlgMan, saveFileDialog);
        }

        private static void OnShowOpenFolderDialogPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var stdDlgMan = source as StandardDialogUtils;

            if (!(bool)e.NewValue)
                return;

            // Uses the Windows Forms folder picker, with Title as its description and the
            // new-folder button hidden.
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.Description = stdDlgMan.Title;
            folderDialog.ShowNewFolderButton = false;

            // InitialPath is used only when it names an existing directory; otherwise the picker
            // opens at its own default.
            if (Directory.Exists(stdDlgMan.InitialPath))
            {
                folderDialog.SelectedPath = stdDlgMan.InitialPath;
            }

            // Any result other than OK, such as Cancel, counts as cancelled.
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                stdDlgMan.ResultPath = folderDialog.SelectedPath;
                stdDlgMan.Cancelled = false;
            }
            else
            {
                stdDlgMan.Cancelled = true;
            }
        }

        static void OnShowMessageBoxPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var stdDlgMan = source as StandardDialogUtils;

            if (!(bool)e.NewValue)
                return;

            // No owner window is passed; Result receives the button the user chose.
            stdDlgMan.Result = MessageBox.Show(stdDlgMan.Message, stdDlgMan.Title, stdDlgMan.Buttons);
        }

        /// <summary>
        /// Applies the shared settings to an open or save dialog, derives its starting folder and
        /// file from InitialPath, shows it and stores the outcome.
        /// </summary>
        static void OnShowDialog(StandardDialogUtils stdDlgMan, FileDialog dlg)
        {
            dlg.Filter = stdDlgMan.FileFilter;
            dlg.Title = stdDlgMan.Title;
            // CheckFileExists defaults to true and is applied to the save dialog as well as the
            // open dialog.
            dlg.CheckFileExists = stdDlgMan.CheckFileExists;

            if (!string.IsNullOrEmpty(stdDlgMan.InitialPath))
            {
                string strDefaultPath = stdDlgMan.InitialPath.Clone().ToString();
                // A root with a drive letter, such as C:\ from C:\data\a.txt, must equal the Name
                // of a present drive as an exact string, or the path is emptied. Roots without a
                // colon, such as UNC shares or relative paths, skip this check.
                string driveStr = Path.GetPathRoot(strDefaultPath);
                if (driveStr != null && driveStr.Contains(":"))
                {
                    var drives = DriveInfo.GetDrives().Where(drive => drive.Name == driveStr);
                    if (drives == null || !drives.Any())
                    {
                        strDefaultPath = string.Empty;
                    }
                }
                // D:\logs\run.txt has an extension, so it is preselected only if the file exists,
                // and D:\logs becomes the starting folder. An existing D:\logs is used as is.
                // D:\logs\new, with no extension and no such folder, falls back to D:\logs if that
                // exists, or else to no starting folder.
                try
                {
                    if (Path.HasExtension(strDefaultPath))
                    {
                        if (File.Exists(strDefaultPath))
                        {
                            dlg.FileName = strDefaultPath;
                        }
                        dlg.InitialDirectory = Path.GetDirectoryName(strDefaultPath);
                    }
                    else if (Directory.Exists(strDefaultPath))
                    {
                        dlg.InitialDirectory = strDefaultPath;
                    }
                    else
                    {
                        string strTrailingDir = Path.GetDirectoryName(strDefaultPath);
                        dlg.InitialDirectory = Directory.Exists(strTrailingDir) ? strTrailingDir : string.Empty;
                    }
                }
                catch (ArgumentException)
                {
                    // An ArgumentException from any of these path calls leaves the dialog without
                    // a starting folder.
                    dlg.InitialDirectory = string.Empty;
                }
            }

            // ShowDialog returns a nullable bool; only true counts as a choice, and false or null
            // mark the dialog cancelled.
            if (dlg.ShowDialog() == true)
            {
                stdDlgMan.ResultPath = dlg.FileName;
                stdDlgMan.Cancelled = false;
            }
            else
            {
                stdDlgMan.Cancelled = true;
            }
        }
    }
}
