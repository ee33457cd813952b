/*
 * Checks 撮影日時の取得: that 日時に変換 reads a colon-separated EXIF date and time and gives null for text
 * that is not a real date, and that フォルダのファイルの一覧の取得 lists only a folder's top-level files.
 */
using System;
using System.IO;
using Xunit;

namespace カメラロールをバックアップ.Tests
{
    public class 撮影日時の取得Tests
    {
        [Fact]
        public void 日時に変換はEXIFの日時を読み不明な日付はnullにする()
        {
            var cls = new 撮影日時の取得();

            Assert.Equal(new DateTime(2021, 5, 3, 14, 7, 9), cls.日時に変換("2021:05:03 14:07:09"));
            // An all-zero date, plain text, a blank placeholder and month 00 must each give null
            // rather than throw.
            Assert.Null(cls.日時に変換("0000:00:00 00:00:00"));
            Assert.Null(cls.日時に変換("EXIF情報なし"));
            Assert.Null(cls.日時に変換("    :  :     :  :  "));
            Assert.Null(cls.日時に変換("2021:00:03 14:07:09"));
        }

        [Fact]
        public void フォルダのファイルの一覧の取得はサブフォルダの中を含まない()
        {
            // A random temp folder keeps runs apart, and the recursive Delete in finally removes
            // it even if an assert fails.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.jpg"), "");
                File.WriteAllText(Path.Combine(folder, "sub", "b.jpg"), "");

                var files = new 撮影日時の取得().フォルダのファイルの一覧の取得(folder);

                // Only a.jpg is expected, so b.jpg inside sub must not be listed.
                Assert.Equal(new[] { Path.Combine(folder, "a.jpg") }, files);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
