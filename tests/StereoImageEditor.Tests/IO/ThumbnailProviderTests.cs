/*
 * Checks how the thumbnail provider finds, removes and rewrites entries in its index of stored
 * thumbnails. WithLeftIndex makes a temporary folder holding one empty .mpo file, has the shared
 * ThumbnailProvider.Instance create its store there, and overwrites the left thumbnail file's
 * index with the given entries before running the check and deleting the folder.
 */
using System;
using System.IO;
using System.Text;
using MPO_Editor.Model.IO;
using Xunit;

namespace StereoImageEditor.Tests.IO
{
    /// <summary>
    /// Tests in one xUnit collection run one after another, so they never use the singleton
    /// provider at the same time.
    /// </summary>
    [Collection("ThumbnailProvider")]
    public class ThumbnailProviderTests
    {
        [Fact]
        public void ThumbnailIndexFindsExactNamesInAFolderOfMpoFiles()
        {
            WithLeftIndex("ba.mpo:128008:640x480x32bpp;", provider =>
            {
                Assert.True(provider.ThumbnailIsAlreadyStored("ba.mpo", true));
                // a.mpo is only the tail of ba.mpo and must not count as stored.
                Assert.False(provider.ThumbnailIsAlreadyStored("a.mpo", true));
            });
        }

        [Fact]
        public void RemovingAThumbnailLeavesTheEntryWhoseNameEndsWithIt()
        {
            WithLeftIndex("ba.mpo:128008:640x480x32bpp;a.mpo:130000:640x480x32bpp;", provider =>
            {
                provider.RemoveThumbnail("a.mpo");
                var stored = File.ReadAllBytes(provider.LeftThumbnailFilePath);
                // The index starts with a four-byte length that counts those four bytes, so the
                // text is that length less four, read from offset 4.
                Assert.Equal("ba.mpo:128008:640x480x32bpp;", Encoding.UTF8.GetString(stored, 4, BitConverter.ToInt32(stored, 0) - 4));
            });
        }

        [Fact]
        public void RewritingAStoreOfFewThumbnailsKeepsIt()
        {
            WithLeftIndex("ba.mpo:128008:640x480x32bpp;", provider =>
            {
                provider.RewriteLocalDB();
                Assert.True(provider.ThumbnailIsAlreadyStored("ba.mpo", true));
            });
        }

        private static void WithLeftIndex(string entries, Action<ThumbnailProvider> check)
        {
            var folder = Path.Combine(Path.GetTempPath(), "thumbs-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            try
            {
                // An ordinary .mpo makes the folder one of stereo pictures, so the store is created.
                File.WriteAllBytes(folder + "a.mpo", new byte[0]);
                var provider = ThumbnailProvider.Instance;
                provider.InitializeThumbnailsDB(folder);

                var index = Encoding.UTF8.GetBytes(entries);
                // FileMode.Open needs the file InitializeThumbnailsDB just made and writes the new
                // index over its start.
                using (var fs = new FileStream(provider.LeftThumbnailFilePath, FileMode.Open, FileAccess.Write))
                {
                    // For the 28-byte entry "ba.mpo:128008:640x480x32bpp;" the prefix is 32.
                    fs.Write(BitConverter.GetBytes(4 + index.Length), 0, 4);
                    fs.Write(index, 0, index.Length);
                }

                check(provider);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
