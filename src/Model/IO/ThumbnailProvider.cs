using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Browser;

namespace MPO_Editor.Model.IO
{
    public partial class ThumbnailProvider
    {
        public string LeftThumbnailFilePath { get; private set; }
        public string RightThumbnailFilePath { get; private set; }

        private readonly object leftFileAccessLock = new object();
        private readonly object rightFileAccessLock = new object();
        private readonly object pairedFileAccessLock = new object();

        private const int DBSizeInfoLength = 4;               // Length of file (string) in bytes
        private const int DefaultDBFileSize = 128000;

        //-------------------------------------------------------------------------------
        // Singleton constructors, properties
        //-------------------------------------------------------------------------------
        private ThumbnailProvider() { }                                                                                         // Singleton pattern - private
        private static ThumbnailProvider instance;

        public static ThumbnailProvider Instance                                                                                // Singleton pattern - public
        {
            get { return instance ?? (instance = new ThumbnailProvider()); }
        }

        public bool isDBInitialialized
        {
            get
            {
                // Both eye files must exist. Every public read, store and remove returns early
                // otherwise.
                return File.Exists(LeftThumbnailFilePath) && File.Exists(RightThumbnailFilePath); 
                // Technically, lesser check should suffice, but stil, both need to exist
            }
        }

        //-------------------------------------------------------------------------------
        // Helper methods for low-level file working with the DB
        //-------------------------------------------------------------------------------

        // Writes top 4 bytes of file to def length, which is updated after the DB is rewritten 
        // for easier access, so the reading process can be in parallel with the thread handling write
        // MUST BE CALLED, WHILE POSESES LOCK OF APP

        private void WriteCachedLengthToBeginingOfHeader(bool leftOne, int dbLength)
        {
            var fileSizeBytes = BitConverter.GetBytes(dbLength);

            FileStream fs = null;
            try
            {
                if (leftOne)
                    fs = File.Open(LeftThumbnailFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                else
                    fs = File.Open(RightThumbnailFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                fs.Seek(0, SeekOrigin.Begin);
                fs.Write(fileSizeBytes, 0, fileSizeBytes.Length);
            }
            catch (IOException ex)
            {
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
        }

        // Gets top 4 bytes of file, which is mentioned value
        private int GetCachedLengthFromBeginingOfHeader(bool leftOne)
        {
            var returnValue = new byte[DBSizeInfoLength];

            FileStream fs = null;
            try
            {
                if (leftOne)
                    fs = File.Open(LeftThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                else
                    fs = File.Open(RightThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                fs.Seek(0, SeekOrigin.Begin);
                fs.Read(returnValue, 0, returnValue.Length);
            }
            catch (IOException ex)
            {
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }

            // The value is written and read with BitConverter, in machine byte order. If the open
            // or the read fails, the buffer stays zero and 0 is returned.
            return BitConverter.ToInt32(returnValue, 0);
        }

        //-------------------------------------------------------------------------------
        // DB file-specific functions
        //-------------------------------------------------------------------------------

        // If does not exist, create new, otherwise, do nothing
        public void InitializeThumbnailsDB(string selectedFolderPath)
        {
            if (!Directory.Exists(selectedFolderPath))                                                                          // Valid path?
                return;
            // The paths are set even when no files get created. For a folder with no stereoscopic
            // image, isDBInitialialized stays false.
            PerformFilePathAsignment(selectedFolderPath);

            var di = new DirectoryInfo(selectedFolderPath);
            // Database files are created only for a folder that holds at least one stereoscopic
            // image.
            if (di.GetFiles().Any(fi => GenericIO.FileIsStereoscopicImage(fi)))                                                 // Has selected folder at least one image?
                CreateDatabaseFilesIfNeeded();
        }

        private void CreateDatabaseFilesIfNeeded()
        {
            lock (pairedFileAccessLock)                                                                                         // Lock full accesss to the files
            {
                // Existing files are kept as they are. Only a missing file is created, with an
                // empty index.
                if (!File.Exists(LeftThumbnailFilePath))
                {
                    File.Create(LeftThumbnailFilePath).Dispose();
                    WriteCachedLengthToBeginingOfHeader(true, DBSizeInfoLength);
                }
                if (!File.Exists(RightThumbnailFilePath))
                {
                    File.Create(RightThumbnailFilePath).Dispose();
                    WriteCachedLengthToBeginingOfHeader(false, DBSizeInfoLength);
                }
            }
        }

        private void PerformFilePathAsignment(string selectedFolderPath)
        {
            // These are plain concatenations, and no separator is inserted between folder and file
            // name.
            LeftThumbnailFilePath = selectedFolderPath + Properties.Resources.LEFTTHUMBNAILS_DB_FILENAME;                                  // Create absolute path for the DB files
            RightThumbnailFilePath = selectedFolderPath + Properties.Resources.RIGHTHUMBNAILS_DB_FILENAME;
        }

        private IEnumerable<ThumbnailWrapper> PerformGetAllThumbFromDB(bool leftOne)
        {
            if (!isDBInitialialized)
                return null;

            var dbByteSize = GetCachedLengthFromBeginingOfHeader(leftOne);
            // Only the index is read, never the image data. Its size is the cached length minus
            // the 4 header bytes.
            var cachedValue = new byte[dbByteSize - DBSizeInfoLength];

            FileStream fs = null;
            try
            {
                if (leftOne)
                    fs = new FileStream(LeftThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                else
                    fs = new FileStream(RightThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                fs.Seek(DBSizeInfoLength, SeekOrigin.Begin);
                fs.Read(cachedValue, 0, cachedValue.Length);
            }
            catch (IOException ex)
            {
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }

            var str = Encoding.UTF8.GetString(cachedValue);
            var parsedResults = str.Split(';');
            // Fewer than ten split parts, that is fewer than nine entries plus the empty trailing
            // part, gives null: too few to rewrite.
            if (parsedResults.Count() < 10)                                                                                     // Too small to rewrite
                return null;

            var returnList = new List<ThumbnailWrapper>();
            foreach (var parsedResult in parsedResults)
            {
                if (string.IsNullOrEmpty(parsedResult) || !parsedResult.Contains(':'))
                    continue;
                var fileName = parsedResult.Substring(0, parsedResult.IndexOf(':'));
                var thumbWrapper = GetThumbnail(fileName, leftOne);
                // The name is taken from the index entry, before the first ':'.
                thumbWrapper.FileName = fileName;
                returnList.Add(thumbWrapper);
            }
            return returnList.AsReadOnly();
        }

        // Rewrites both database files from the entries that can be read back from them,
        // deleting both files if this fails; a file of fewer than nine entries is kept as it is
        public void RewriteLocalDB()
        {
            try
            {
                var leftDBValues = PerformGetAllThumbFromDB(true);
                var rightDBValues = PerformGetAllThumbFromDB(false);
                if (leftDBValues == null || rightDBValues == null)
                    return;
                // The per-eye locks taken by StoreThumbnailInFile are nested inside this one,
                // always in the order paired lock, then eye lock.
                lock (pairedFileAccessLock)                                                                                     // Lock on who else is writing in said file
                {
                    // File.Create truncates the existing file. The header is then reset to 4,
                    // meaning an empty index.
                    File.Create(LeftThumbnailFilePath).Dispose();                                                               // Just write empty file
                    WriteCachedLengthToBeginingOfHeader(true, DBSizeInfoLength);                                                // Update byte length value
                    foreach (var thumbWrapper in leftDBValues)
                        StoreThumbnailInFile(thumbWrapper);

                    File.Create(RightThumbnailFilePath).Dispose();                                                              // Do the same in file for other eye
                    WriteCachedLengthToBeginingOfHeader(false, DBSizeInfoLength);                                               // Update byte length value
                    foreach (var thumbWrapper in rightDBValues)
                        StoreThumbnailInFile(thumbWrapper);
                }
            }
            catch(Exception ex)
            {
                File.Delete(LeftThumbnailFilePath);
                File.Delete(RightThumbnailFilePath);
            }

        }

        public bool ThumbnailIsAlreadyStored(ThumbnailWrapper thumbnailWrapper)
        {
            return thumbnailWrapper != null ? ThumbnailIsAlreadyStored(thumbnailWrapper.FileName, thumbnailWrapper.IsLeftOne) : false;
        }

        // True when the index of said eye holds an entry with exactly this file name
        public bool ThumbnailIsAlreadyStored(string fileName, bool leftOne)
        {
            if (!isDBInitialialized)
                return false;

            var cachedValue = new byte[GetCachedLengthFromBeginingOfHeader(leftOne) - DBSizeInfoLength];
            try
            {
                using (var fs = new FileStream(leftOne ? LeftThumbnailFilePath : RightThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(DBSizeInfoLength, SeekOrigin.Begin);
                    fs.Read(cachedValue, 0, cachedValue.Length);
                }
            }
            catch (IOException)
            {
                return false;
            }

            return Encoding.UTF8.GetString(cachedValue).Split(';').Any(entry => entry.StartsWith(fileName + ":", StringComparison.Ordinal));
        }

        public bool RemoveThumbnail(ThumbnailWrapper wrapper)
        {
            return wrapper != null? RemoveThumbnail(wrapper.FileName) : false;
        }

        public bool RemoveThumbnail(string fileName)
        {
            if (!isDBInitialialized)
                return false;

            // Only the part after the last backslash is matched against the index.
            if (fileName.Contains('\\'))                                                                                        // Contains also path?
                fileName = fileName.Split('\\').Last();

            var bothEyesSucceeded =     RemoveThumbnail(fileName, true);
                // The right eye is tried only if the left removal succeeded, and true means both
                // files lost the entry.
                bothEyesSucceeded =     bothEyesSucceeded && RemoveThumbnail(fileName, false);
            return bothEyesSucceeded;
        }

        // Returns wrapper from cached value that corresponds to said name
        // Or null, if none exists, which means, recreation of thumb is needed
        public ThumbnailWrapper GetThumbnail(string fileName, bool leftOne)
        {
            if (!isDBInitialialized)
                return null;

            var dbByteSize = GetCachedLengthFromBeginingOfHeader(leftOne);
            var cachedValue = new byte[dbByteSize - DBSizeInfoLength];
            FileStream fs = null;
            try
            {
                if (leftOne)
                    fs = new FileStream(LeftThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                else
                    fs = new FileStream(RightThumbnailFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                fs.Seek(DBSizeInfoLength, SeekOrigin.Begin);
                fs.Read(cachedValue, 0, cachedValue.Length);
                var str = Encoding.UTF8.GetString(cachedValue);
                var parsedResults = str.Split(';');

                // The entry whose name, before its first ':', is exactly fileName.
                var desiredString = parsedResults.FirstOrDefault(c => c.StartsWith(fileName + ":", StringComparison.Ordinal));
                if (desiredString != null)                                                                                      // We have valid result
                {
                    // Should contain next result
                    if(parsedResults.Count() >= 2)
                        if( (Array.IndexOf(parsedResults, desiredString) == parsedResults.Count() - 2) )                        // The found result is penultimate in string....
                        {
                            desiredString = desiredString.Remove(0, desiredString.IndexOf(':') + 1);                            // Strip off file name in beginning...
                            var vals = desiredString.Split(':');                                                                // ...and pick the byte positions

                            int byteStart;
                            if (!int.TryParse(vals[0], out byteStart))                                                          // Cannot parse, may be due to corruption
                                return null;

                            // The length is fs.Length minus the offset, cast to int.
                            var outData = new byte[(int)(fs.Length - byteStart)];                                               // This needs to be copied till the end of file
                            fs.Seek(byteStart, SeekOrigin.Begin);
                            fs.Read(outData, 0, outData.Length);

                            var ms = new MemoryStream(outData);
                            // OnLoad decodes the whole image now, which is why the memory stream
                            // can be disposed straight after.
                            var bmp = new JpegBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                            ms.Dispose();

                            var wrapper = new ThumbnailWrapper(bmp.Frames[0], vals[1], leftOne);
                            return wrapper;
                        }

                    // Just anoter itareations - will not work if we have 2 similiar file names
                    else
                    {
                        // Here the found entry is not the last one, so the next part holds a
                        // complete entry and its offset is the second field.
                        var nextString = parsedResults[Array.IndexOf(parsedResults, desiredString) + 1];

                        desiredString = desiredString.Remove(0, desiredString.IndexOf(':') + 1);                                           // Cut off filenmae
                        var vals = desiredString.Split(':');
                        nextString = nextString.Remove(0, nextString.IndexOf(':') + 1);                                                    // Cut off this string...
                        // This keeps only the offset between the first and second ':' of the next
                        // entry.
                        nextString = nextString.Remove(nextString.IndexOf(':'));                                                            // ...as we will need following string, which is OK

                        int byteStart;
                        if (!int.TryParse(vals[0], out byteStart))                                                                          // Cannot parse, may be due to corruption
                            return null;

                        int byteEnd;
                        if (!int.TryParse(nextString, out byteEnd))                                                                         // Cannot parse, may be due to corruption
                            return null;

                        // An image ends where the next entry's image starts. With
                        // "a.mpo:128008:x;b.mpo:140000:y;", a.mpo reads 140000 - 128008 = 11992
                        // bytes.
                        var outData = new byte[byteEnd - byteStart];                                                                       // This needs to be copied till the start of next entry
                        fs.Seek(byteStart, SeekOrigin.Begin);
                        fs.Read(outData, 0, outData.Length);

                        var ms = new MemoryStream(outData);
                        var bmp = new JpegBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        ms.Dispose();

                        var wrapper = new ThumbnailWrapper(bmp.Frames[0], vals[1], leftOne);
                        return wrapper;
                    }
                }
            }
            catch (IOException ex)
            {
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }

            // Null also comes back when nothing matches, the offset cannot be parsed, or an
            // IOException occurs, and the caller then has to recreate the thumbnail.
            return null;                                                                                                            // Default returns NULL
        }

        private void StoreThumbnailInFile(ThumbnailWrapper wrapper)
        {
            // An entry with the same name already present is never replaced. It has to be removed
            // first.
            if (!isDBInitialialized || ThumbnailIsAlreadyStored(wrapper))                                                           // Nothing to do
                return;

            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)wrapper.Thumbnail));
            byte[] outData;
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                outData = ms.ToArray();
            }

            // Each eye has its own lock, so left and right thumbnails can be stored at the same
            // time.
            if (wrapper.IsLeftOne)                                                                                                  // Want to store left eye image
                lock (leftFileAccessLock)
                    LockedStoreThumbnailInFile(wrapper.FileName, true, outData, wrapper.OriginalImageInfo);
            else                                                                                                                    // Right image
                lock (rightFileAccessLock)
                    LockedStoreThumbnailInFile(wrapper.FileName, false, outData, wrapper.OriginalImageInfo);
        }

        public void StoreThumbnail(ThumbnailWrapper thumbnailWrapper)
        {
            StoreThumbnailInFile(thumbnailWrapper);
        }

        private bool RemoveThumbnail(string fileName, bool leftOne)
        {
            var dbByteSize = GetCachedLengthFromBeginingOfHeader(leftOne);
            byte[] newValue = null;
            var cachedValue = new byte[dbByteSize - DBSizeInfoLength];
            FileStream fs = null;
            try
            {
                if (leftOne)
                    fs = new FileStream(LeftThumbnailFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                else
                    fs = new FileStream(RightThumbnailFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

                fs.Seek(DBSizeInfoLength, SeekOrigin.Begin);
                fs.Read(cachedValue, 0, cachedValue.Length);
                var str = Encoding.UTF8.GetString(cachedValue);

                // Only an entry named exactly fileName matches, as in ThumbnailIsAlreadyStored; the
                // leading ';' shifts nothing, so indOf is where that entry starts in str.
                var indOf = (";" + str).IndexOf(";" + fileName + ":", StringComparison.Ordinal);
                if (indOf == -1)
                    return false;                                                                                           // No file contains this reference

                fs.Seek(DBSizeInfoLength, SeekOrigin.Begin);
                // The whole old index is zeroed first, because the new index is shorter. Without
                // this, the tail of the old text would remain after it.
                fs.Write(new byte[dbByteSize - DBSizeInfoLength], 0, dbByteSize - DBSizeInfoLength);                        // Clear whole memory

                var indOFNextSmc = str.IndexOf(';', indOf);
                // This removes from the match through its ';'. In
                // "a.mpo:128008:x;b.mpo:140000:y;", removing b.mpo cuts 15 characters from index
                // 15, leaving 15 bytes, so the header becomes 19. The image bytes stay in the
                // file.
                var newString = str.Remove(indOf, (indOFNextSmc + 1) - indOf);
                newValue = Encoding.UTF8.GetBytes(newString);
                fs.Seek(DBSizeInfoLength, SeekOrigin.Begin);
                fs.Write(newValue, 0, newValue.Length);                                                                     // Write new content
            }
            catch (IOException)
            {
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
            if (newValue != null)
            {
                // The header is updated only after the new index text has been written.
                WriteCachedLengthToBeginingOfHeader(leftOne, newValue.Length + DBSizeInfoLength);                          // Refresh length cache
                return true;
            }
            return false;
        }

        private void LockedStoreThumbnailInFile(string fileName, bool leftOne, byte[] outData, string imageInfo)
        {
            FileStream fs = null;
            try
            {
                if (leftOne)
                    fs = new FileStream(LeftThumbnailFilePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                else
                    fs = new FileStream(RightThumbnailFilePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);

                // A file shorter than the reserved size has no index area yet. Zero bytes are
                // appended so that index entries, written after the header, stay ahead of the
                // image data.
                if(fs.Length < DefaultDBFileSize)                                                                               // Reserve the index area first
                {
                    fs.Seek(DBSizeInfoLength, SeekOrigin.Begin);
                    fs.Seek(DBSizeInfoLength, SeekOrigin.End);
                    fs.Write(new byte[DefaultDBFileSize], 0, DefaultDBFileSize);
                }

                // The offset recorded is the current file end, where the image is about to be
                // appended. For a new file this is 128008: a 4-byte header, a 4-byte gap from
                // seeking past the end, then 128000 reserved bytes.
                var formatString = string.Format("{0}:{1}:{2};", fileName, fs.Length, imageInfo);                               // Create an index entry string, which will be added to end of index
                var utf8Value = Encoding.UTF8.GetBytes(formatString);

                fs.Seek(0, SeekOrigin.End);
                fs.Write(outData, 0, outData.Length);                                                                           // Write image data at the end - SEEK at the end of file        
                var dbByteSize = GetCachedLengthFromBeginingOfHeader(leftOne);
                // The index entry is written only after the image bytes are appended, and the
                // header length is raised last. A reader limits itself to the cached length, so
                // any entry it can see already has its image data in the file.
                fs.Seek(dbByteSize, SeekOrigin.Begin);                                                                          // Write string also at the end - judging by written value
                fs.Write(utf8Value, 0, utf8Value.Length);

                WriteCachedLengthToBeginingOfHeader(leftOne, dbByteSize + utf8Value.Length);                                    // Update mem cache of file writer           
            }
            catch (IOException)
            {
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
        }
    }
}
