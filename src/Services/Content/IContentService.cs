/*
 * The recent paths and favourite folders the windows read and change; ContentUpdated asks them to
 * read again.
 */
using System;
using System.Collections.Generic;

namespace MPO_Editor.Services.Content
{
    public interface IContentService
    {
        event EventHandler ContentUpdated;

        string GetLastEditedFilePath();

        string GetLastViewedFilePath();

        string GetLastVisitedFolder();

        string GetLastImgPairSourceFolder();

        void UpdateLastEditedFilePath(string path);

        void UpdateLastViewedFilePath(string path);

        void UpdateLastVisitedFolder(string path);

        void UpdateLastImgPairSourceFolder(string path);

        bool IsItemInFavoriteFolders(string path);

        /// <summary>
        /// In ContentService the result holds one entry more than the stored favourites, the folder
        /// for the add tile.
        /// </summary>
        IList<string> ListAllFavoriteFolders();

        void AddFavoriteFolder(string path);

        void RemoveFavoriteFolder(string path);
    }
}
