/*
 * Checks the send path from several sides: BonjourScanner turns the given paths into an ordered
 * upload list, TransferWindow uploads that list to a local AnsweringDevice, and AsyncUploader
 * reports on a single upload. Most tests first store the send settings through SendKit. They then
 * build and drive windows on the program's UI thread through ProgramFixture.Ui and poll with
 * WaitFor until no TransferWindow is open. Results are read from the device's upload count and
 * from the uploadFiles setting, which holds as JSON the names left for resuming. Image tests draw
 * JPEGs with System.Drawing to check resizing, temporary copies and EXIF carry-over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;

namespace PhotoSync.Tests
{
    /// <summary>The rules the send job rests on: which files go, in which order, and which upload answer fails.</summary>
    public class SendRulesTests
    {
        /// <summary>The files the scanner collects from the paths it is given, in the order it will send them.</summary>
        private static List<string> Collected(string[] paths, int fileSort)
        {
            // The sort option goes in before the scanner is built, and the sort-order theory shows
            // the collected order depends on it.
            SendKit.SendSettings(fileSort, true);
            return ProgramFixture.Ui(() =>
            {
                // The private uploadFiles list is copied into a new list, so later changes the
                // scanner makes do not reach the result.
                using (BonjourScanner scanner = new BonjourScanner(paths, false, null))
                    return new List<string>(SendKit.Get<List<string>>(scanner, "uploadFiles"));
            });
        }

        /// <summary>
        /// Only y.doc, notes.txt and f.jpg.txt are left out. The URL is kept as given, the folder
        /// is searched with its subfolder, and the shortcut contributes its target.
        /// </summary>
        [Fact]
        public void FoldersYieldTheirPhotosVideosAndRawFilesAndShortcutsTheirTarget()
        {
            string dir = SendKit.NewFolder();
            string[] wanted =
            {
                SendKit.NewFile(dir, "Photos/a.JPG"), SendKit.NewFile(dir, "Photos/b.heic"), SendKit.NewFile(dir, "Photos/c.tif"),
                SendKit.NewFile(dir, "Photos/sub/d.mov"), SendKit.NewFile(dir, "Photos/sub/e.cr2"), SendKit.NewFile(dir, "x.png"),
                SendKit.NewFile(dir, "elsewhere/z.jpg"), "http://127.0.0.1:9/p.jpg"
            };
            // These files share the folder with wanted ones, and they must be skipped by
            // extension. f.jpg.txt shows that only the last extension counts.
            SendKit.NewFile(dir, "Photos/notes.txt");
            SendKit.NewFile(dir, "Photos/sub/f.jpg.txt");
            string lnk = Path.Combine(dir, "z.lnk");
            File.WriteAllBytes(lnk, Shortcut(wanted[6]));

            List<string> sent = Collected(new[] { wanted[7], Path.Combine(dir, "Photos"), wanted[5], SendKit.NewFile(dir, "y.doc"), lnk }, 5);

            // Both sides are sorted, so only which files were collected is checked here and not
            // their order.
            Assert.Equal(wanted.OrderBy(f => f), sent.OrderBy(f => f));
        }

        /// <summary>A .lnk file whose LinkInfo block holds the target as its local base path.</summary>
        private static byte[] Shortcut(string target)
        {
            // The two trailing zero bytes end the base path, and the last one also serves as an
            // empty common path suffix.
            byte[] path = Encoding.Default.GetBytes(target + "\0\0");
            byte[] lnk = new byte[0x4C + 0x1C + path.Length];
            BitConverter.GetBytes(0x4C).CopyTo(lnk, 0);
            BitConverter.GetBytes(2).CopyTo(lnk, 20);          // HasLinkInfo
            // These are the seven LinkInfo header fields of the shell link format. They are the
            // total size, a header size of 0x1C, the flag for volume ID and local base path, and
            // the offsets, with the suffix offset pointing at the last zero byte. For a target
            // "C:\a.jpg", path is 10 bytes, lnk is 76+28+10=114 bytes, LinkInfoSize is 38 and the
            // suffix offset is 28+9=37.
            int[] info = { lnk.Length - 0x4C, 0x1C, 1, 0, 0x1C, 0, 0x1C + path.Length - 1 };
            for (int i = 0; i < info.Length; i++)
                BitConverter.GetBytes(info[i]).CopyTo(lnk, 0x4C + 4 * i);
            path.CopyTo(lnk, 0x4C + 0x1C);
            return lnk;
        }

        /// <summary>
        /// The files are given as 2, 1, 3 with creation times 13:00 for 1, 09:00 for 2 and 12:30
        /// for 3. For example, sort 3 orders them 09:00, 12:30, 13:00, which gives "2 3 1".
        /// </summary>
        [Theory]
        [InlineData(1, "1 2 3")]   // by path
        [InlineData(2, "3 2 1")]   // by path, descending
        [InlineData(3, "2 3 1")]   // by creation time: 09:00, 12:30, 13:00
        [InlineData(4, "1 3 2")]   // by creation time, descending
        [InlineData(5, "2 1 3")]   // as given
        [InlineData(6, "3 1 2")]   // reversed
        public void FilesAreSentInTheChosenSortOrder(int fileSort, string order)
        {
            string dir = SendKit.NewFolder();
            // A fixed day keeps the creation times a known number of hours apart.
            DateTime day = new DateTime(2020, 5, 4);
            string one = SendKit.NewFile(dir, "1.jpg", 10, day.AddHours(13));
            string two = SendKit.NewFile(dir, "2.jpg", 10, day.AddHours(9));
            string three = SendKit.NewFile(dir, "3.jpg", 10, day.AddHours(12.5));

            List<string> sent = Collected(new[] { two, one, three }, fileSort);

            Assert.Equal(order, string.Join(" ", sent.Select(Path.GetFileNameWithoutExtension)));
        }

        /// <summary>
        /// An upload fails on a non-success status, or on an XML answer whose first div holds a
        /// non-empty message. An empty message or a non-XML body counts as success.
        /// </summary>
        [Theory]
        [InlineData(200, "<html><body><div>OK</div>\n<div>0</div></body></html>", false)]
        [InlineData(200, "<html><body><div>Disk full</div>\n<div>1</div></body></html>", true)]
        [InlineData(200, "<html><body><div></div>\n<div>1</div></body></html>", false)]   // no message: not a failure
        [InlineData(200, "Saved", false)]                                                   // not XML: not a failure
        [InlineData(500, "<html><body><div>OK</div>\n<div>0</div></body></html>", true)]
        public void AFailedUploadEndsTheTransferAndKeepsTheRestForResuming(int status, string answer, bool fails)
        {
            string dir = SendKit.NewFolder();
            // Two files are used, so a failure on the first one leaves the second one to be kept.
            List<string> files = new List<string> { SendKit.NewFile(dir, "a.jpg"), SendKit.NewFile(dir, "b.jpg") };
            SendKit.SendSettings(5, true);
            using (AnsweringDevice device = new AnsweringDevice(status, answer))
            {
                ProgramFixture.Ui(() =>
                {
                    TransferWindow window = new TransferWindow(files, "127.0.0.1:" + device.Port, "Device", null, null, -1);
                    window.Show();
                    window.beginWithUpload();
                });
                // OpenForms is read on the UI thread. The window closing, within 20 s, marks the
                // end of the transfer whether it failed or not.
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => !Application.OpenForms.OfType<TransferWindow>().Any()), 20000));

                // A failure stops after the first upload, while success uploads both files. Only
                // the unsent b.jpg stays in uploadFiles after a failure.
                Assert.Equal(fails ? 1 : 2, device.Uploads);
                Assert.Equal(fails ? new[] { "b.jpg" } : new string[0],
                    JsonConvert.DeserializeObject<List<string>>(Properties.Settings.Default.uploadFiles).Select(Path.GetFileName));
            }
        }

        /// <summary>
        /// A 500 answer after the file has been sent must reach the completion callback once, as a
        /// WebException, and the importing callback once.
        /// </summary>
        [Fact]
        public void AnErrorStatusAfterTheCopyIsReportedOnceAndImportingStartsOnce()
        {
            string file = SendKit.NewFile(SendKit.NewFolder(), "a.jpg");
            using (AnsweringDevice device = new AnsweringDevice(500, "Error"))
            {
                // The callbacks are counted with Interlocked because they may run on another
                // thread than the test.
                int importing = 0, completions = 0;
                Exception result = null;
                new AsyncUploader(file, "http://127.0.0.1:" + device.Port + "/a.jpg").startUpload(
                    e => { result = e; Interlocked.Increment(ref completions); }, (now, total) => { }, e => Interlocked.Increment(ref importing));
                Assert.True(ProgramFixture.WaitFor(() => completions > 0));
                // The extra second gives any late second callback time to arrive before the counts
                // are checked.
                Thread.Sleep(1000);
                Assert.IsType<WebException>(result);
                Assert.Equal(1, importing);
                Assert.Equal(1, completions);
            }
        }

        [Fact]
        public void ADroppedAddressThatCannotBeDownloadedFailsTheTransfer()
        {
            // No one answers on FreePort's port, so the download fails. That ends the transfer
            // with no upload, and b.jpg is kept for resuming.
            List<string> files = new List<string> { "http://127.0.0.1:" + SendKit.FreePort() + "/gone.jpg", SendKit.NewFile(SendKit.NewFolder(), "b.jpg") };
            Assert.Equal(new[] { "b.jpg" }, Transferred(files, 0, false, 0));
        }

        [Fact]
        public void CancelDuringAnUploadEndsTheTransferAndDeletesTheResizedCopy()
        {
            // A 1600×1200 photo is large enough that resize option 4 makes a resized copy in the
            // temporary folder.
            string photo = Path.Combine(SendKit.NewFolder(), "a.jpg");
            using (Bitmap bitmap = new Bitmap(1600, 1200))
                bitmap.Save(photo, ImageFormat.Jpeg);
            // This snapshot of the temporary JPEGs is compared after the transfer, so any leftover
            // resized copy would show as an extra file.
            string[] temporary = Directory.GetFiles(Path.GetTempPath(), "*.jpg");
            // The photo is listed twice, and the cancel comes during the first upload. One upload
            // is counted and nothing is kept for resuming.
            Assert.Empty(Transferred(new List<string> { photo, photo }, 4, true, 1));
            Assert.Equal(temporary, Directory.GetFiles(Path.GetTempPath(), "*.jpg"));
        }

        /// <summary>
        /// Sends the files, resized as given, to a device that answers every upload with success,
        /// cancelled while the first upload waits for its answer if asked; checks the uploads
        /// counted and returns the names kept for resuming.
        /// </summary>
        private static IEnumerable<string> Transferred(List<string> files, int resizeImages, bool cancel, int uploads)
        {
            SendKit.SendSettings(5, true);
            Properties.Settings.Default.resizeImages = resizeImages;
            using (AnsweringDevice device = new AnsweringDevice(200, "<html><body><div>OK</div>\n<div>0</div></body></html>"))
            {
                // Holding the device's answer keeps the first upload waiting, so the cancel
                // arrives while it is still in progress.
                if (cancel)
                    device.Answer.Reset();
                // The window is built on the UI thread and returned, so that the cancel below can
                // reach it.
                TransferWindow window = ProgramFixture.Ui(() => new TransferWindow(files, "127.0.0.1:" + device.Port, "Device", null, null, -1));
                ProgramFixture.Ui(() =>
                {
                    window.Show();
                    window.beginWithUpload();
                });
                if (cancel)
                {
                    // Waiting for one upload makes sure the cancel lands during that upload and
                    // not before it.
                    Assert.True(ProgramFixture.WaitFor(() => device.Uploads == 1));
                    // Not waited for: the stop that the click sends is answered only after the upload.
                    ProgramFixture.Main.BeginInvoke(new Action(() => window.CancelButton.PerformClick()));
                    // The answer is held back until the window has cleared its upload delegate, so
                    // the cancel is handled before the upload can finish.
                    Assert.True(ProgramFixture.WaitFor(() => SendKit.Get<object>(window, "_uploadFileDelegate") == null));
                    device.Answer.Set();
                }
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => !Application.OpenForms.OfType<TransferWindow>().Any()), 20000));
                // A zero here for the dropped-address case confirms that nothing was sent.
                Assert.Equal(uploads, device.Uploads);
                return JsonConvert.DeserializeObject<List<string>>(Properties.Settings.Default.uploadFiles).Select(Path.GetFileName).ToList();
            }
        }

        /// <summary>With resizing on, a photo within the size that lies in the temporary folder is sent and kept.</summary>
        [Fact]
        public void ResizingSendsAndKeepsASmallPhotoInTheTemporaryFolder()
        {
            // A unique name in the temporary folder keeps this photo apart from the resized copies
            // that are deleted there.
            string photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            using (Bitmap bitmap = new Bitmap(400, 300))
                bitmap.Save(photo, ImageFormat.Jpeg);
            // The bytes are read before sending to show later that the file was neither rewritten
            // nor deleted.
            byte[] bytes = File.ReadAllBytes(photo);
            SendKit.SendSettings(5, true);
            Properties.Settings.Default.resizeImages = 4;
            using (AnsweringDevice device = new AnsweringDevice(200, "<html><body><div>OK</div>\n<div>0</div></body></html>"))
            {
                ProgramFixture.Ui(() =>
                {
                    TransferWindow window = new TransferWindow(new List<string> { photo }, "127.0.0.1:" + device.Port, "Device", null, null, -1);
                    window.Show();
                    window.beginWithUpload();
                });
                Assert.True(ProgramFixture.WaitFor(() => ProgramFixture.Ui(() => !Application.OpenForms.OfType<TransferWindow>().Any()), 20000));

                // A 400×300 photo is within the size, so it is sent as it is, once.
                Assert.Equal(1, device.Uploads);
                Assert.Equal(bytes, File.ReadAllBytes(photo));
            }
        }

        [Fact]
        public void AResizedJpegKeepsTheOriginalsExif()
        {
            string dir = SendKit.NewFolder();
            string original = Path.Combine(dir, "big.jpg"), resized = Path.Combine(dir, "small.jpg");
            using (Bitmap bitmap = new Bitmap(3000, 2000))
                bitmap.Save(original, ImageFormat.Jpeg);
            // An EXIF block with an empty TIFF directory, put right after the start of image.
            byte[] exif = { 0xFF, 0xE1, 0, 22, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 0, 0, 0, 0, 0 };
            byte[] jpeg = File.ReadAllBytes(original);
            // The first two bytes are the JPEG start-of-image marker, and the EXIF segment goes
            // directly after them.
            File.WriteAllBytes(original, jpeg.Take(2).Concat(exif).Concat(jpeg.Skip(2)).ToArray());

            bool written = ProgramFixture.Ui(() =>
            {
                // No transfer is started, so the address only fills the constructor; ResizeImage
                // is called directly with option 2.
                using (TransferWindow window = new TransferWindow(new List<string>(), "127.0.0.1:9", "Device", null, null, -1))
                    return window.ResizeImage(original, resized, 2);
            });

            Assert.True(written);
            using (Image image = Image.FromFile(resized))
                Assert.Equal(2048, image.Width);
            // Both sides are written as hyphen-separated hex pairs, so Contains matches the EXIF
            // bytes only on byte boundaries and in one run.
            string hex = BitConverter.ToString(File.ReadAllBytes(resized));
            Assert.Contains(BitConverter.ToString(exif), hex);
        }
    }
}
