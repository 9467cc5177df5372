/*
 * Drives BrowserViewModel against an in-memory content record. Services() registers a fresh record
 * in MvvmLight's default SimpleIoc container before each view model is built. The listing tests
 * build a folder tree under the temp path, put a plain SynchronizationContext on the test thread,
 * call ResolvePath or a navigation command, and block on ItemsChanged before checking CurrentPath,
 * the items and the record. Each listing test deletes its tree in finally. The favourites test
 * touches no files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Model.Browser;
using MPO_Editor.Model.IO;
using MPO_Editor.Services.Content;
using MPO_Editor.Services.StereoCursor;
using MPO_Editor.ViewModels.Browser;
using StereoImageEditor.Tests.Effects;
using Xunit;

namespace StereoImageEditor.Tests.Browser
{
    /// <summary>
    /// The browser's listing and favourites. Init takes WPF mouse types, which can't load here, so
    /// the column callbacks (Init) and the clicks are followed through the code instead. The
    /// thumbnail store is one for the program, so these run one at a time with its own tests.
    /// </summary>
    [Collection("ThumbnailProvider")]
    public class BrowserViewModelTests
    {
        /// <summary>
        /// The content service keeps its record in the registry, which this machine lacks; this
        /// one keeps it in memory.
        /// </summary>
        private class MemoryContentService : IContentService
        {
            /// <summary>
            /// Public so a test can seed favourites and check them without going through the view
            /// model.
            /// </summary>
            public readonly List<string> Favorites = new List<string>();
            public string LastVisitedFolder;
            public event EventHandler ContentUpdated;
            /// <summary>
            /// Records the tests don't check return null, and their updates are dropped.
            /// </summary>
            public string GetLastEditedFilePath() => null;
            public string GetLastViewedFilePath() => null;
            public string GetLastVisitedFolder() => LastVisitedFolder;
            public string GetLastImgPairSourceFolder() => null;
            public void UpdateLastEditedFilePath(string path) { }
            public void UpdateLastViewedFilePath(string path) { }
            public void UpdateLastVisitedFolder(string path) => LastVisitedFolder = path;
            public void UpdateLastImgPairSourceFolder(string path) { }
            /// <summary>
            /// An exact string match: "...\pics\trip" and "...\pics\trip\" count as different, so
            /// the flag asserted in the first test holds only if the view model asks with the form
            /// the test stored.
            /// </summary>
            public bool IsItemInFavoriteFolders(string path) => Favorites.Contains(path);
            public IList<string> ListAllFavoriteFolders() => Favorites.ToList();
            public void AddFavoriteFolder(string path) { Favorites.Add(path); ContentUpdated?.Invoke(this, EventArgs.Empty); }
            public void RemoveFavoriteFolder(string path) => Favorites.Remove(path);
        }

        private static MemoryContentService Services()
        {
            EffectImages.Settings();
            var content = new MemoryContentService();
            // The unregister/register pair runs under this lock, so no other code that takes the
            // same lock can see the container between the two steps.
            lock (typeof(EffectImages))
            {
                // A record left by an earlier test is removed first, so this test's record is the
                // one resolved.
                if (SimpleIoc.Default.IsRegistered<IContentService>())
                    SimpleIoc.Default.Unregister<IContentService>();
                SimpleIoc.Default.Register<IContentService>(() => content);
                // Registered only once with a factory that returns null, and then kept for all
                // later tests.
                if (!SimpleIoc.Default.IsRegistered<IStereoCursorService>())
                    SimpleIoc.Default.Register<IStereoCursorService>(() => null);
            }
            return content;
        }

        [Fact]
        public void ResolvePath_ListsVisibleFoldersAndStereoPictures_RecordsTheFolderAndReadiesItsThumbnails()
        {
            var content = Services();
            // The program's folder paths end with a backslash (on Windows a separator, here part of
            // the folder's name), and names are joined to them directly.
            var root = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));
            var folder = Path.Combine(root, "pics") + "\\";
            Directory.CreateDirectory(folder);
            try
            {
                Directory.CreateDirectory(Path.Combine(folder, "trip"));
                content.Favorites.Add(Path.Combine(folder, "trip"));
                // The hidden folder and d.txt are there to be left out of the listing.
                var hidden = Directory.CreateDirectory(Path.Combine(folder, ".hidden"));
                hidden.Attributes |= FileAttributes.Hidden;
                // A .jpg is told apart by decoding it, which needs WPF: it is followed through the code.
                foreach (var name in new[] { "a.MPO", "b.jps", "d.txt" })
                    File.WriteAllBytes(Path.Combine(folder, name), new byte[10]);

                var viewModel = new BrowserViewModel();
                var changed = new ManualResetEventSlim();
                viewModel.ItemsChanged += (s, e) => changed.Set();
                // The base SynchronizationContext runs posted work on the thread pool, so anything
                // the view model posts back can run without a WPF dispatcher.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());

                viewModel.ResolvePath(folder);

                // Wait returns false after ten seconds, so a load that never finishes fails the
                // test instead of hanging it.
                Assert.True(changed.Wait(10000));
                Assert.False(viewModel.ContentIsLoading);
                Assert.Equal(folder, viewModel.CurrentPath);
                Assert.Equal(folder, content.LastVisitedFolder);
                // The names are sorted, so the test doesn't depend on listing order. The
                // upper-case "a.MPO" is expected to be listed.
                Assert.Equal(new[] { "a.MPO", "b.jps", "trip" },
                    viewModel.ItemsToShow.Select(i => Path.GetFileName(i.FullName)).OrderBy(n => n));
                Assert.True(viewModel.ItemsToShow.Single(i => i.ItemIsDirectory).ItemIsInFavoriteFolders);
                // The database path is joined directly to the folder, so it lies inside the folder
                // only because the folder path ends with the separator.
                Assert.Equal(folder + "leftthumbnails.db", ThumbnailProvider.Instance.LeftThumbnailFilePath);
                Assert.True(ThumbnailProvider.Instance.isDBInitialialized);
            }
            finally
            {
                // Cleared so that the context does not stay on the thread for later tests.
                SynchronizationContext.SetSynchronizationContext(null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void UpBackAndRefresh_ListTheParent_TheFolderBefore_AndTheShownFolderAgain()
        {
            Services();
            // Entering a folder is a click, which needs Init; the window opens in the sub-folder.
            var root = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));
            var folder = Path.Combine(root, "pics") + "\\";
            // Built with a trailing backslash like the program's own paths, so the path after Back
            // can be compared exactly.
            var trip = folder + "trip\\";
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(trip);
            try
            {
                var viewModel = new BrowserViewModel();
                var changed = new ManualResetEventSlim();
                viewModel.ItemsChanged += (s, e) => changed.Set();
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                viewModel.ResolvePath(trip);
                Assert.True(changed.Wait(10000));

                // Cleared before each command, so Wait only returns on the ItemsChanged raised by
                // that command.
                changed.Reset();
                // Going up from "pics\trip\" is expected to land on "pics\".
                viewModel.ToUpperLevelCommand.Execute(null);
                Assert.True(changed.Wait(10000));
                Assert.Equal(folder, viewModel.CurrentPath);

                changed.Reset();
                // Back returns to the folder shown before going up, which is trip.
                viewModel.BackCommand.Execute(null);
                Assert.True(changed.Wait(10000));
                Assert.Equal(trip, viewModel.CurrentPath);

                // Written after trip was listed, so only Refresh can bring it into the items;
                // Single also checks that no other item appears.
                File.WriteAllBytes(Path.Combine(trip, "a.mpo"), new byte[10]);
                changed.Reset();
                viewModel.RefreshCommand.Execute(null);
                Assert.True(changed.Wait(10000));
                Assert.Equal("a.mpo", Path.GetFileName(viewModel.ItemsToShow.Single().FullName));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void FavoriteCommands_ChangeTheContentServiceAndTheFolderFlag_AndPassOverPictures()
        {
            var content = Services();
            var viewModel = new BrowserViewModel();
            var folder = new DisplayedItem("C:\\Photos\\Trip", true);

            // The item is the command parameter; adding updates both the record and the item's own
            // flag.
            viewModel.AddToFavoriteFoldersCommand.Execute(folder);
            Assert.Equal(new[] { "C:\\Photos\\Trip" }, content.Favorites);
            Assert.True(folder.ItemIsInFavoriteFolders);

            viewModel.RemoveFromFavoriteFoldersCommand.Execute(folder);
            Assert.Empty(content.Favorites);
            Assert.False(folder.ItemIsInFavoriteFolders);

            // A picture is no folder: nothing is added.
            viewModel.AddToFavoriteFoldersCommand.Execute(new DisplayedItem("C:\\Photos\\none.mpo", false));
            Assert.Empty(content.Favorites);
        }
    }
}
