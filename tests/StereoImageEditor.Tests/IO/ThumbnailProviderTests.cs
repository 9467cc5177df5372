using System;
using System.IO;
using System.Text;
using MPO_Editor.Model.IO;
using Xunit;

namespace StereoImageEditor.Tests.IO
{
    [Collection("ThumbnailProvider")]
    public class ThumbnailProviderTests
    {
        [Fact]
        public void ThumbnailIndexFindsExactNamesInAFolderOfMpoFiles()
        {
            var folder = Path.Combine(Path.GetTempPath(), "thumbs-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            try
            {
                // An ordinary .mpo makes the folder one of stereo pictures, so the store is created.
                File.WriteAllBytes(folder + "a.mpo", new byte[0]);
                var provider = ThumbnailProvider.Instance;
                provider.InitializeThumbnailsDB(folder);
                Assert.True(provider.isDBInitialialized);

                var index = Encoding.UTF8.GetBytes("ba.mpo:128008:640x480x32bpp;a.mpo:130000:640x480x32bpp;");
                using (var fs = new FileStream(provider.LeftThumbnailFilePath, FileMode.Open, FileAccess.Write))
                {
                    fs.Write(BitConverter.GetBytes(4 + index.Length), 0, 4);
                    fs.Write(index, 0, index.Length);
                }

                Assert.True(provider.ThumbnailIsAlreadyStored("a.mpo", true));
                Assert.True(provider.ThumbnailIsAlreadyStored("ba.mpo", true));
                Assert.False(provider.ThumbnailIsAlreadyStored("b.mpo", true));
                Assert.False(provider.ThumbnailIsAlreadyStored("a.mpo", false));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
