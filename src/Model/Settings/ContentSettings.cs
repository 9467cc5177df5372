/*
 * Plain holder for remembered paths and favourite folders. Unlike the other settings groups, it
 * does not derive from BaseSettings and raises no change events.
 */
using System.Collections.Generic;

namespace MPO_Editor.Model.Settings
{
    public class ContentSettings
    {
        string lastEditedFileBackup;
        string lastViewedFileBackup;
        string lastVisitedFolderPath;
        string lastImgPairSourceFolder;
        List<string> favoriteFolders;

        public ContentSettings() {  }

        public string LastEditedFilePath
        {
            get { return lastEditedFileBackup; }
            set { lastEditedFileBackup = value; }
        }

        public string LastViewedFilePath
        {
            get { return lastViewedFileBackup; }
            set { lastViewedFileBackup = value; }
        }

        public string LastVisitedFolder
        {
            get { return lastVisitedFolderPath; }
            set { lastVisitedFolderPath = value; }
        }

        public string LastImgPairSourceFolder
        {
            get { return lastImgPairSourceFolder; }
            set { lastImgPairSourceFolder = value; }
        }

        /// <summary>
        /// Null until a list is assigned. The getter hands out the stored list itself, so adding to
        /// it changes this object's contents.
        /// </summary>
        public List<string> FavoriteFolderPaths
        {
            get { return favoriteFolders; }
            set { favoriteFolders = value; }
        }
    }
}
