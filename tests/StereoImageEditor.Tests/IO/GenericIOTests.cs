/*
 * Checks two static helpers of GenericIO. One turns a picture name into its base name. The other
 * builds the position text for a picture within its folder.
 */
using System;
using System.IO;
using System.Linq;
using MPO_Editor.Model.IO;
using Xunit;

namespace StereoImageEditor.Tests.IO
{
    public class GenericIOTests
    {
        [Theory]
        [InlineData(@"C:\pics\pic_left", @"C:\pics\pic")]
        [InlineData("pic_right", "pic")]
        [InlineData("pic.mpo", "pic")]
        [InlineData("pic.jps", "pic")]
        public void NormalizeImgNameStripsTheEyePostfixOrExtension(string name, string expected)
        {
            // The eye postfix or the extension is dropped, while the directory part is kept, as
            // the first case shows.
            Assert.Equal(expected, GenericIO.NormalizeImgName(name));
        }

        [Fact]
        public void PositionOfCurrentImageCountsTheStereoFilesOfTheFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "position-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            try
            {
                // The txt file is left out of the count. The three counted files are the mpo, jps
                // and jpg, and the second of them in listing order is reported as 2.
                foreach (var name in new[] { "a.mpo", "b.jps", "c.jpg", "d.txt" })
                    File.WriteAllBytes(folder + name, new byte[10]);
                // The folder lists its files in the file system's order (by name on Windows).
                var second = new DirectoryInfo(folder).EnumerateFiles().Where(f => f.Extension != ".txt").ElementAt(1).Name;

                Assert.Equal(" (2. / 3.)", GenericIO.GetPositionOfCurrentImage(folder, second));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
