/*
 * Exercises the file-system, locking, path and icon helpers against the real disk, inside a
 * temporary folder that Dispose removes with all its contents. xUnit builds a fresh instance for
 * each test, so each test gets its own folder. The cache test writes through the live file and
 * directory wrappers and reads the stored bytes back. The icon tests save a bitmap as PNG, convert
 * it, then check the icon's header fields and the image embedded after them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lanrora.BaseClassLibrary.IO;
using Lanrora.BaseClassLibrary.ImageProcessing;
using Xunit;

namespace Lanrora.Tests
{
    public sealed class IOTests : IDisposable
    {
        /// <summary>
        /// The folder is created when the test instance is built, and its name is the prefix
        /// followed by a random part, so concurrent runs do not share it.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("lanrora-io-").FullName;

        public void Dispose()
        {
            // The delete is recursive because tests leave files and the img subfolder behind.
            Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AjaxResponsesAreCachedAsADataUriOrAFileUri(bool isPWASupported)
        {
            // Using the real file and directory wrappers means the cached copy is actually written
            // under folder.
            var fileSystem = new FileSystem(new LiveFile(), new LiveDirectory());
            byte[] image = { 137, 80, 78, 71, 1, 2, 3 };

            // The stash path is later recomputed from the same URL, extension and folder, and it
            // must name the same file. The query-string marker must not reach the file name.
            string result = fileSystem.SaveAjaxResponseAsFile("icon?id=42", ".png", new MemoryStream(image), folder, isPWASupported);

            string cached = fileSystem.GetStashedFilePath("icon?id=42", ".png", folder);
            Assert.Equal(Path.Combine(folder, "img"), Path.GetDirectoryName(cached));
            Assert.DoesNotContain("?", Path.GetFileName(cached));
            Assert.Equal(image, File.ReadAllBytes(cached));
            // With PWA support, the bytes come back inline as a base64 data URI of type image/png.
            // Without it, the result is the file URI of the cached copy.
            Assert.Equal(isPWASupported ? "data:image/png;base64," + Convert.ToBase64String(image) : new Uri(cached).ToString(), result);
        }

        [Fact]
        public void LiveFileAndByteStreamReaderPassFilesThrough()
        {
            var file = new LiveFile();
            string path = Path.Combine(folder, "a.txt");
            file.WriteAllText(path, "  text \n");
            file.Copy(path, path + ".copy");
            // Copying onto an existing file throws IOException instead of overwriting it.
            Assert.Throws<IOException>(() => file.Copy(path, path + ".copy"));
            file.Move(path + ".copy", path + ".moved");

            // ReadAllText returns the text with the surrounding spaces and newline removed, while
            // the raw bytes read below keep them.
            Assert.Equal("text", file.ReadAllText(path + ".moved"));
            Assert.False(file.Exists(path + ".copy"));
            using (var reader = new ByteStreamReader(file.OpenRead(path)))
            {
                Assert.Equal(Encoding.UTF8.GetBytes("  text \n"), reader.ReadToEnd());
            }
            // A reader over a null stream yields an empty array instead of throwing.
            using (var reader = new ByteStreamReader(null))
            {
                Assert.Empty(reader.ReadToEnd());
            }
        }

        [Fact]
        public void GateKeeperLetsOneHolderInAtATime()
        {
            // A fresh name on every run keeps this gate apart from any other user of GateKeeper.
            string name = "lanrora-test-" + Guid.NewGuid().ToString("N");
            Task<bool> second;
            using (new GateKeeper(name))
            {
                // The second holder runs on another thread and blocks in its constructor while the
                // first holder keeps the gate.
                second = Task.Run(() =>
                {
                    using (new GateKeeper(name))
                    {
                        return true;
                    }
                });
                // The task still waiting after 200 ms shows the gate is taken. This is a timing
                // check only.
                Assert.False(second.Wait(200));
            }
            // Leaving the using block releases the gate, so the waiting task can enter and finish
            // within five seconds.
            Assert.True(second.Wait(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void AGateKeeperLeftToTheFinalizerDoesNotCrashTheProcess()
        {
            // The gate is acquired on a thread that ends without disposing it, which leaves
            // cleanup to the finalizer running on a different thread.
            var thread = new Thread(() => new GateKeeper("lanrora-test-" + Guid.NewGuid().ToString("N")));
            thread.Start();
            thread.Join();

            // Forcing a collection and waiting for finalizers makes that finalizer run inside the
            // test. An exception escaping a finalizer would end the process, so finishing the test
            // is the pass condition.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void PathExFindsInvalidCharacters()
        {
            // A NUL character is invalid anywhere in a path. A slash is a separator, so it is
            // allowed in a path but invalid inside a single file name.
            Assert.True(PathEx.ContainsInvalidPathChars("a\0b"));
            Assert.False(PathEx.ContainsInvalidPathChars("a/b"));
            Assert.True(PathEx.ContainsInvalidFileNameChars("a/b"));
            Assert.False(PathEx.ContainsInvalidFileNameChars("a.b"));
        }

        [Fact]
        public void APngBecomesA256WideIconHoldingAPng()
        {
            // The upper-case extension must still be accepted as PNG, and the icon is written
            // beside it as logo.ico.
            string png = Path.Combine(folder, "logo.PNG");
            using (var bitmap = new Bitmap(512, 300))
            {
                bitmap.Save(png, ImageFormat.Png);
            }

            // A 512 by 300 input is scaled to 256 wide, so its height becomes 300 * 256 / 512 =
            // 150.
            string ico = new ImageToIconConverter().Convert(png);

            byte[] icon = File.ReadAllBytes(ico);
            Assert.Equal(Path.Combine(folder, "logo.ico"), ico);
            Assert.Equal(new byte[] { 0, 0, 1, 0, 1, 0, 0, 150 }, icon.Take(8));
            // The icon must record the embedded image's length and start offset, and that image
            // must run from byte 22 to the end of the file, which is where the test reads it.
            Assert.Equal(icon.Length - 22, BitConverter.ToInt32(icon, 14));
            Assert.Equal(22, BitConverter.ToInt32(icon, 18));
            // The data at offset 22 must load as a PNG rather than a bitmap, at the scaled size.
            using (var image = Image.FromStream(new MemoryStream(icon, 22, icon.Length - 22)))
            {
                Assert.Equal(ImageFormat.Png, image.RawFormat);
                Assert.Equal(new Size(256, 150), image.Size);
            }
        }

        [Fact]
        public void ATallPngBecomesAnIcon256High()
        {
            string png = Path.Combine(folder, "tall.png");
            using (var bitmap = new Bitmap(100, 200))
            {
                bitmap.Save(png, ImageFormat.Png);
            }

            // For a taller image, the height is scaled to 256 instead. A height of 200 becomes
            // 256, and the width becomes 100 * 256 / 200 = 128.
            byte[] icon = File.ReadAllBytes(new ImageToIconConverter().Convert(png));

            Assert.Equal(new byte[] { 128, 0 }, icon.Skip(6).Take(2));
            using (var image = Image.FromStream(new MemoryStream(icon, 22, icon.Length - 22)))
            {
                Assert.Equal(new Size(128, 256), image.Size);
            }
        }

        [Fact]
        public void OtherInputIsRefused()
        {
            string jpg = Path.Combine(folder, "logo.jpg");
            File.WriteAllBytes(jpg, new byte[] { 1 });
            var converter = new ImageToIconConverter();

            // Only PNG input is accepted. Both a .jpg path and a .png that does not exist give
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => converter.Convert(jpg));
            Assert.Throws<ArgumentException>(() => converter.Convert(Path.Combine(folder, "missing.png")));
            // The three-argument overload rejects a null first argument with
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => converter.Convert(null, ImageType.Png, jpg));
        }
    }
}
