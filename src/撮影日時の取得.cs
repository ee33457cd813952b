/*
 * Finds a date for each file so the backup can sort it into year and month folders. For .jpg and
 * .jpeg files, EXIF情報の取得 reads the EXIF date tag through WPF image metadata and returns its text.
 * It returns the marker "EXIF情報なし" for any other file, a missing tag or a failed read. 撮影年月日の取得
 * parses real tag text with 日時に変換. For a marker, it uses the earlier of the file's creation and
 * last-write dates.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace カメラロールをバックアップ
{
    public class 撮影日時の取得
    {
        /// <summary>
        /// フォルダのファイルの一覧を取得する
        /// </summary>
        /// <param name="folderPath">フォルダのパス</param>
        /// <returns>取得したファイルの一覧</returns>
        public string[] フォルダのファイルの一覧の取得(string folderPath)
        {
            return Directory.GetFiles(folderPath);
        }

        /// <summary>
        /// ファイルの作成日付の取得
        /// </summary>
        /// <param name="apath">ファイルのパス</param>
        /// <returns>撮影年月日</returns>
        public DateTime? 撮影年月日の取得(string apath)
        {
            string str撮影時間 = this.EXIF情報の取得(apath);
            // Either marker string means there is no usable EXIF date, so the date comes from the
            // file system. A tag text that then fails to parse returns null and does not fall
            // back.
            if (str撮影時間 != "EXIF情報なし" && str撮影時間 != "System.String[]")
            {
                return this.日時に変換(str撮影時間);
            }
            else
            {
                // .Date drops the time of day. The earlier of the two dates is taken: a photo
                // copied onto this PC gets the copy time as its creation time but keeps its write
                // time, so it is dated by its write time.
                DateTime dat作成日付 = File.GetCreationTime(apath).Date;
                DateTime dat更新日付 = File.GetLastWriteTime(apath).Date;
                if (dat更新日付.CompareTo(dat作成日付) < 0) // 年月日の比較である。
                {
                    // dat更新日付のほうが古いならば
                    return dat更新日付;
                }
                else
                {
                    return dat作成日付;
                }

            }
        }


        public string EXIF情報の取得(string apath)
        {
            string wk;

            Uri Uri_file = new Uri(apath, UriKind.Absolute);
            // Only .jpg and .jpeg files, in any letter case, are opened. Every other file gets the
            // marker without being read.
            string ext = Path.GetExtension(apath).ToLower();
            if (ext != ".jpg" && ext != ".jpeg")
            {
                return "EXIF情報なし";
            }
            try
            {
                BitmapMetadata bitmapM = BitmapFrame.Create(Uri_file).Metadata as BitmapMetadata;
                int key = 0x9003;//36867
                // The doubled braces are format escapes, so the query is
                // "/app1/ifd/exif/{uint=36867}", a tag inside the EXIF block of the APP1 segment.
                string query = string.Format("/app1/ifd/exif/{{uint={0}}}", key);

                bool bRes;
                try
                {
                    // When the frame has no metadata, bitmapM is null and this call throws
                    // NullReferenceException, which the catch turns into the marker.
                    bRes = bitmapM.ContainsQuery(query);
                }
                catch (NullReferenceException)
                {
                    return "EXIF情報なし";
                }

                if (bRes)
                {

                    object ob = bitmapM.GetQuery(query);
                    if (ob != null)
                    {
                        wk = ob.ToString();
                        // A string array's ToString is its type name, so in that case the first
                        // element is used instead.
                        if (wk == "System.String[]")
                        {
                            wk = ((string[])ob)[0];
                        }
                    }
                    else
                    {
                        wk = "EXIF情報なし";
                    }
                }
                else
                {
                    wk = "EXIF情報なし";
                }
            }
            catch (FileFormatException)
            {
                // Every read failure ends in the marker, so the caller dates the file from the
                // file system and the backup does not stop.
                Console.WriteLine("ファイルが壊れています");
                wk = "EXIF情報なし";
            }
            catch (NotSupportedException)
            {
                // Not a JPEG fileのことがある。
                wk = "EXIF情報なし";
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("ファイルが見つかりません");
                wk = "EXIF情報なし";
            }
            catch (Exception ex)
            {
                Console.WriteLine("☆" + ex.ToString());
                wk = "EXIF情報なし";
            }
            return wk;
        }

        public DateTime? 日時に変換(string str撮影時間)
        {
            // "アンサポートファイル" is handled like the no-EXIF marker; neither one reaches the parsing.
            if (str撮影時間 != "EXIF情報なし" && str撮影時間 != "アンサポートファイル")
            {
                // The offsets assume the EXIF layout "yyyy:MM:dd HH:mm:ss", so "2021:05:03
                // 14:07:09" gives 2021, 5, 3, 14, 7, 9. A blank, short or malformed string, or an
                // impossible date such as month 0, gives null, as the date is unknown.
                try
                {
                    int 年 = int.Parse(str撮影時間.Substring(0, 4));
                    int 月 = int.Parse(str撮影時間.Substring(5, 2));
                    int 日 = int.Parse(str撮影時間.Substring(8, 2));
                    int 時 = int.Parse(str撮影時間.Substring(11, 2));
                    int 分 = int.Parse(str撮影時間.Substring(14, 2));
                    int 秒 = int.Parse(str撮影時間.Substring(17, 2));
                    int ミリ秒 = 0;
                    // All-zero text such as "0000:00:00 00:00:00" parses to year 0 and returns
                    // null here, before the DateTime constructor is reached.
                    if (年 != 0)
                    {
                        return new DateTime(年, 月, 日, 時, 分, 秒, ミリ秒);
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
    }
}
