/*
 * Backs up the camera roll by copying each top-level file from a source folder into year and month
 * folders under "SavedPictures" on a chosen drive. The constructor fills the drive list and finds
 * 保存先From: Pictures\カメラ ロール, then Pictures\Camera Roll, then a folder picker. BackupButton_Click
 * sets 保存先To, turns its button off and calls Execute_Click. Execute_Click asks 撮影日時の取得 for each
 * file's date, copies the file into 保存先To\yyyy\yyyy-MM or 未分類, and updates the progress bar. After
 * each file it calls DoEvents so the window can repaint.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Threading;
namespace カメラロールをバックアップ
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Used as the window title and as the caption of every message box.
        /// </summary>
        private readonly string appName = "カメラロールをバックアップ ver 1.2.0";

        /// <summary>
        /// Set on each backup click to the chosen drive root plus "SavedPictures". Execute_Click
        /// copies under it and then opens it in Explorer.
        /// </summary>
        private string 保存先To = "";
        /// <summary>
        /// Set only in the constructor. It stays empty if the folder picker is cancelled, and
        /// Execute_Click then stops with a message.
        /// </summary>
        private string 保存先From = "";

        /// <summary>
        /// コンストラクター
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            this.Title = appName;

            // Only drives that 保存できるドライブか accepts are offered. The last one in the order
            // GetLogicalDrives returns is preselected, so with fixed drives C:\ and D:\, D:\ is
            // chosen.
            string[] drives = Directory.GetLogicalDrives();
            var list = new List<string>();

            foreach (string drive in drives)
            {
                if (保存できるドライブか(drive))
                {
                    list.Add(drive);

                }
            }
            DrivesComboBox.ItemsSource = list;

            if (list.Count != 0)
            { DrivesComboBox.SelectedIndex = list.Count - 1; }


            // The Japanese folder name is tried before the English one. The picker opens only when
            // neither exists under Pictures.
            if (Directory.Exists(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) +
                                              @"\カメラ ロール"))
            {
                保存先From = Environment.GetFolderPath(
                    Environment.SpecialFolder.MyPictures) +
                             @"\カメラ ロール";
            }
            else if (Directory.Exists(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) +
                                              @"\Camera Roll"))
            {
                保存先From = Environment.GetFolderPath(
                    Environment.SpecialFolder.MyPictures) +
                             @"\Camera Roll";
            }
            else
            {
                var dialog = new CommonOpenFileDialog();
                dialog.IsFolderPicker = true;
                dialog.Title = "カメラロールのフォルダーを選択してください";
                dialog.InitialDirectory = Environment.GetFolderPath(
                    Environment.SpecialFolder.MyPictures);
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    MessageBox.Show(dialog.FileName + "が選択されました。");
                    保存先From = dialog.FileName;
                }
            }


            Progress.Value = 0;
        }

        private void TalbeDexButton_Click(object sender, RoutedEventArgs e)
        {
            string adress = "https://blog.example/author/theme.html";
            Process.Start(new ProcessStartInfo { UseShellExecute = true, FileName = adress });
        }
        private void BackupButton_Click(object sender, RoutedEventArgs e)
        {
            // A drive root ends in a backslash, so "D:\" gives "D:\SavedPictures", and
            // CreateDirectory does nothing if the folder exists. With nothing selected,
            // SelectionBoxItem is null and the path is the relative "SavedPictures", resolved
            // against the current directory.
            保存先To = DrivesComboBox.SelectionBoxItem?.ToString() + "SavedPictures";
            Directory.CreateDirectory(保存先To);
            // The arguments are not used. The button is off while DoEvents lets input through,
            // so a second click cannot start a nested run.
            BackupButton.IsEnabled = false;
            Execute_Click(null, null);
            BackupButton.IsEnabled = true;

        }
        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            Progress.Value = 0;
            if (保存先From == "")
            {
                MessageBox.Show("分類元を指定してください", appName, 
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (保存先To == "")
            {
                MessageBox.Show("分類先を指定してください", appName 
                    , MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            撮影日時の取得 cls = new 撮影日時の取得();
            // Only files directly in 保存先From are listed; subfolders are not walked.
            var files = cls.フォルダのファイルの一覧の取得(保存先From);
            Progress.Minimum = 0;
            // Maximum is the full file count, and each file, skipped .ini files included, adds
            // one. The bar is full only when the loop finishes; an error return leaves it part
            // way.
            Progress.Maximum = files.Length;
            Progress.Value = 0;

            foreach (var file in files)
            {
                if (Path.GetExtension(file).ToLower() == ".ini")
                {
                    Progress.Value++;
                    continue;
                }
                string str分類先;
                // This is null only for a JPEG whose EXIF date text cannot be parsed, because
                // every other file falls back to file system dates. Only those files land in 未分類.
                var 撮影年月日 = cls.撮影年月日の取得(file);
                if (撮影年月日 != null)
                {
                    // Year 2021 and month 5 give 保存先To\2021\2021-05. The "0000" and "00" formats
                    // pad to a fixed width, so the folders sort correctly by name.
                    str分類先 = 保存先To + @"\" + 撮影年月日.Value.Year.ToString("0000") + @"\" +
                        撮影年月日.Value.Year.ToString("0000") + "-" +
                        撮影年月日.Value.Month.ToString("00");
                }
                else
                {
                    // 年月が不明な場合
                    str分類先 = 保存先To + @"\未分類";
                }

                Directory.CreateDirectory(str分類先);
                string コピー先 = str分類先 + @"\" + Path.GetFileName(file);
                // This is read before copying so the filter on the first catch can tell a name
                // clash from other failures.
                bool 既にある = File.Exists(コピー先);
                try
                {
                    // Copy never overwrites. If the name already exists in the target folder it
                    // throws, the path is logged and the loop moves on. Any other failure, such
                    // as a full disk or denied access, is shown and ends the backup.
                    File.Copy(file, コピー先);
                }
                catch (Exception ex) when (!既にある)
                {
                    MessageBox.Show(file + "をコピーできませんでした。\n" + ex.Message, appName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch
                {
                    Console.WriteLine(file);
                }
                Progress.Value++;
                // Pumping once per file lets the progress bar repaint and the window respond
                // during a long copy.
                DoEvents();
            }

            MessageBox.Show("バックアップが完了しました。", appName, 
                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            // The path is quoted so a folder path containing spaces reaches Explorer as one
            // argument.
            Process.Start("explorer.exe", "\"" + 保存先To + "\"");
        }

        /// <summary>
        /// Runs a nested dispatcher loop until the queued callback ends it. The callback has
        /// Background priority, lower than input and rendering, so work already pending runs first.
        /// The callback then clears the frame's Continue and PushFrame returns.
        /// </summary>
        private void DoEvents()
        {
            var frame = new DispatcherFrame();
            var callback = new DispatcherOperationCallback((obj) =>
            {
                ((DispatcherFrame)obj).Continue = false;
                return null;
            });
            try
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    DispatcherPriority.Background, callback, frame);

                Dispatcher.PushFrame(frame);
            }
            catch (System.Windows.Markup.XamlParseException)
            {
                Console.WriteLine("Not a JPEG file");
            }


        }

        private List<string> ドライブの一覧とその種類を取得する()
        {
            List<string> DrivesTypes = new List<string>();

            string[] drives = Directory.GetLogicalDrives();

            //それぞれのドライブの種類を取得する
            foreach (string drive in drives)
            {
                DriveInfo di = new DriveInfo(drive);
                DrivesTypes.Add(di.DriveType.ToString());
            }

            return DrivesTypes;
        }
        /// <summary>
        /// Returns true only for the Fixed, Network and Removable drive types. Any other type name,
        /// listed here or not, gives false.
        /// </summary>
        private bool 保存できるドライブか(string driveName)
        {
            DriveInfo di = new DriveInfo(driveName);
            var driveType = di.DriveType.ToString();

            switch (driveType)
            {
                case "Unknown": return false;
                case "Fixed": return true;
                case "Network": return true;
                case "CDRom": return false;
                case "RAM": return false;
                case "NoRootDirectory": return false;
                case "Removable": return true;

            }
            return false;
        }
    }
}
