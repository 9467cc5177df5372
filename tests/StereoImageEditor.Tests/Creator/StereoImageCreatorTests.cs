using System;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.StereoImageCreator;
using StereoImageEditor.Tests.Effects;
using Xunit;

namespace StereoImageEditor.Tests.Creator
{
    /// <summary>
    /// The stereo image creator's folder listing, on its own view model. The filter that keeps
    /// only single pictures decodes them with WPF, so it stays off here.
    /// </summary>
    public class StereoImageCreatorTests
    {
        [Fact]
        public void TheFolderListing_ShowsTheJpegPictures_AndNoOtherFile()
        {
            EffectImages.Settings();
            lock (typeof(EffectImages))
            {
                if (!SimpleIoc.Default.IsRegistered<IStereoCursorService>())
                    SimpleIoc.Default.Register<IStereoCursorService>(() => null);
            }
            var folder = Path.Combine(Path.GetTempPath(), "creator-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            try
            {
                // The listing splits names at the Windows separator, so each name carries one: on
                // this machine "pics\left.jpg" is a file in the folder.
                foreach (var name in new[] { @"pics\left.jpg", @"pics\right.JPEG", @"pics\pair.mpo", @"pics\notes.txt" })
                    File.WriteAllBytes(folder + name, new byte[0]);

                var viewModel = new StereoImageCreatorViewModel();
                viewModel.SavePath = folder;
                viewModel.LoadContent(false);

                Assert.Equal(new[] { "left.jpg", "right.JPEG" },
                    viewModel.ItemsToShow.Select(i => i.FullName.Split('\\').Last()).OrderBy(n => n).ToArray());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
