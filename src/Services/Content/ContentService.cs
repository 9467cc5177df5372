/*
 * Recent paths and favourites live in one ContentSettings object, read once in the constructor
 * from the text RegistryManager stores and written back whole as XML by Save. Every getter reads
 * that object, not the store. Every Update method and each successful favourite change passes
 * through Save, which writes first and then raises ContentUpdated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using MPO_Editor.Model.Settings;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.Registry;

namespace MPO_Editor.Services.Content
{
    /// <summary>
    /// Keeps the recent paths and the favourite folders. Every change is stored right away and
    /// raises ContentUpdated.
    /// </summary>
    public class ContentService : IContentService, IService
    {
        /// <summary>
        /// Created once and shared by the constructor's read and every Save.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ContentSettings));

        /// <summary>
        /// The only in-memory copy; Save serializes all of it, not just the field that changed.
        /// </summary>
        private readonly ContentSettings _content;

        public event EventHandler ContentUpdated;

        public ContentService()
        {
            // LoadUserContent gives "" when nothing is stored.
            string stored = RegistryManager.LoadUserContent();
            if (string.IsNullOrEmpty(stored))
            {
                _content = new ContentSettings();
            }
            else
            {
                using (var reader = new StringReader(stored))
                {
                    // Deserialize throws InvalidOperationException when the stored text is not
                    // valid XML for ContentSettings, and the constructor then fails.
                    _content = (ContentSettings)Serializer.Deserialize(reader);
                }
            }

            // A stored document without favourites may leave the list null; an empty list lets
            // Contains, Add and Remove below run without checks.
            if (_content.FavoriteFolderPaths == null)
                _content.FavoriteFolderPaths = new List<string>();
        }

        public string GetLastEditedFilePath() => _content.LastEditedFilePath;

        public string GetLastViewedFilePath() => _content.LastViewedFilePath;

        public string GetLastVisitedFolder() => _content.LastVisitedFolder;

        public string GetLastImgPairSourceFolder() => _content.LastImgPairSourceFolder;

        public void UpdateLastEditedFilePath(string path)
        {
            _content.LastEditedFilePath = path;
            // Save runs even when the path is unchanged, so every update call raises
            // ContentUpdated.
            Save();
        }

        public void UpdateLastViewedFilePath(string path)
        {
            _content.LastViewedFilePath = path;
            Save();
        }

        public void UpdateLastVisitedFolder(string path)
        {
            _content.LastVisitedFolder = path;
            Save();
        }

        public void UpdateLastImgPairSourceFolder(string path)
        {
            _content.LastImgPairSourceFolder = path;
            Save();
        }

        public bool IsItemInFavoriteFolders(string path)
        {
            return _content.FavoriteFolderPaths.Contains(path);
        }

        /// <summary>
        /// A copy of the favourites, so callers may remove entries while they go through it. It
        /// always ends with one more entry, the folder the "add" tile opens: the last visited
        /// folder, else the user's pictures folder.
        /// </summary>
        public IList<string> ListAllFavoriteFolders()
        {
            var folders = new List<string>(_content.FavoriteFolderPaths);
            // Example: with favourites A and B and no last visited folder the result is A, B,
            // Pictures, while the stored list keeps two entries.
            folders.Add(string.IsNullOrEmpty(_content.LastVisitedFolder)
                ? Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
                : _content.LastVisitedFolder);
            return folders;
        }

        public void AddFavoriteFolder(string path)
        {
            // List.Contains compares strings exactly, so two paths differing only in letter case
            // are both kept.
            if (!_content.FavoriteFolderPaths.Contains(path))
            {
                _content.FavoriteFolderPaths.Add(path);
                Save();
            }
        }

        public void RemoveFavoriteFolder(string path)
        {
            // Remove returns false for an absent path; then nothing is written and no event is
            // raised.
            if (_content.FavoriteFolderPaths.Remove(path))
                Save();
        }

        private void Save()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, _content);
                RegistryManager.SaveUserContent(writer.ToString());
            }
            // Raised only after SaveUserContent has returned; if writing throws, the in-memory
            // change stays but no event fires.
            ContentUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
