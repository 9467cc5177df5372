using System.Collections.Generic;

namespace MPO_Editor.Model.Content
{
    /// <summary>
    /// Holds, for one working folder, the file paths recorded as added, modified or removed.
    /// </summary>
    public class AdjustedContentProvider
    {
        private string currentWorkingDir;
        private readonly List<string> _modifiedFiles = new List<string>();
        private readonly List<string> _addedFiles = new List<string>();
        private readonly List<string> _removedFiles = new List<string>();

        private static AdjustedContentProvider _instance;

        private AdjustedContentProvider() { }

        public static AdjustedContentProvider Instance
        {
            // Created on first access. Every later caller shares the same lists.
            get { return _instance ?? (_instance = new AdjustedContentProvider()); }
        }

        /// <summary>
        /// Change the current working directory to the file match statistic
        /// </summary>
        /// <param name="newPath">The new path to compare item sets.</param>
        public void ChangeCurrentFolder(string newPath)
        {
            // Re-selecting the same folder keeps what was recorded. Any other path, including the
            // first one set, empties all three lists. string.Equals is ordinal, so paths that
            // differ only in case count as a new folder.
            if (currentWorkingDir != null  && currentWorkingDir.Equals(newPath))
                return;

            currentWorkingDir = newPath;
            ClearAllValues();
        }

        /// <summary>
        /// Add item with a given item path (filePath) and given operation about the given file (Operation)
        /// </summary>
        /// <param name="filePath">The given file path</param>
        /// <param name="operation">The given operation</param>
        public void AddItem(string filePath, Operation operation)
        {
            // Until a folder is set, recorded operations are dropped. Calling
            // ChangeCurrentFolder(null) brings this state back.
            if (currentWorkingDir == null)
                return;

            switch (operation)
            {
                case Operation.Add:
                    // A path is stored once per list, but the same path can sit in several lists
                    // at once, for example both added and modified.
                    if (!_addedFiles.Contains(filePath))
                        _addedFiles.Add(filePath);
                    break;
                case Operation.Modify:
                    if (!_modifiedFiles.Contains(filePath))
                        _modifiedFiles.Add(filePath);
                    break;
                case Operation.Remove:
                    if (!_removedFiles.Contains(filePath))
                        _removedFiles.Add(filePath);
                    break;
                // Unknown operations are ignored.
                default:
                    return;
            }
        }

        /// <summary>
        /// Return all modified items that have been stored
        /// </summary>
        /// <returns>A frozed list of all modified item paths</returns>
        public IEnumerable<string> ListAllModifiedItems()
        {
            // The read-only wrapper is a view over the list, so later additions and clears show
            // through it.
            return _modifiedFiles.AsReadOnly();
        }

        /// <summary>
        /// Return all added items that have been stored
        /// </summary>
        /// <returns>A frozed list of all added item paths</returns>
        public IEnumerable<string> ListAllAddedItems()
        {
            return _addedFiles.AsReadOnly();
        }

        /// <summary>
        /// Return all removed items that have been stored
        /// </summary>
        /// <returns>A frozed list of all removed item paths</returns>
        public IEnumerable<string> ListAllRemovedItems()
        {
            return _removedFiles.AsReadOnly();
        }

        /// <summary>
        /// Empties the lists but keeps the folder, so recording carries on.
        /// </summary>
        public void ClearAllValues()
        {
            _modifiedFiles.Clear();
            _addedFiles.Clear();
            _removedFiles.Clear();
        }
    }
}
