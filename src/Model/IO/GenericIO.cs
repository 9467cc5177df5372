/*
 * Loads stereo image pairs from MPO, JPS and JPEG files, moves between such files in one folder or
 * its sibling folders, backs files up into a hidden subfolder, and saves the two halves of a pair
 * as separate JPEG files. LoadStereoImage picks an importer by file extension; for MPO files it
 * falls back to LoadMPO, which finds the JPEG starts itself through FindAllJpegTags and GetJpegEof
 * and decodes each slice with LoadImage. The navigation methods filter folder listings with
 * FileIsStereoscopicImage, can call MakeStereoFileSafeCopy first, and then load through
 * LoadStereoImage. Save2JPGs builds the output names and calls SaveJpegFiles, which watermarks
 * each half through GetBitmapSourceFromBitmapSource. Errors reach the user through the
 * IAlerterService that ServiceManager resolves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Browser;
using MPO_Editor.Model.IO.JPS;
using MPO_Editor.Model.IO.MPO;
using MPO_Editor.Model.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.ServiceManager;
using Image = System.Windows.Controls.Image;

namespace MPO_Editor.Model.IO
{
    public static partial class GenericIO
    {
        /// <summary>
        /// Copies the image's file into the safe folder under currentPath. A null image does
        /// nothing. When "JPS" appears anywhere in the upper-cased name, the copy is made only if
        /// ImageName exists as a path exactly as given; any other name is copied without that
        /// check.
        /// </summary>
        public static void BackupData(StereoImage stereoImage, string currentPath)
        {
            if (stereoImage != null)
            {
                if (stereoImage.ImageName.ToUpper().Contains("JPS"))
                {
                    if( File.Exists(stereoImage.ImageName))
                    {
                        MakeStereoFileSafeCopy(stereoImage.ImageName, currentPath);
                    }
                }
                else
                {
                    MakeStereoFileSafeCopy(stereoImage.ImageName, currentPath);
                }
            }
        }

        /// <summary>
        /// The copy is always read from path plus the bare file name, whatever folder imageName
        /// names. IOException is reported through an alert, and other exceptions are left to the
        /// caller.
        /// </summary>
        public static void MakeStereoFileSafeCopy(string imageName, string path)
        {
            try
            {
                // Keeps only the last segment, so "C:\\Pics\\a.mpo" becomes "a.mpo" before it is
                // joined to path.
                if (imageName.Contains('\\'))
                {
                    imageName = imageName.Split('\\').Last();
                }

                var safeCopyPath = Path.Combine(path, "Modified_and_not_saved_IMAGES");

                if (!Directory.Exists(safeCopyPath))
                {
                    var dirInfo = Directory.CreateDirectory(safeCopyPath);
                    // The folder is hidden, and the folder navigation methods skip hidden folders,
                    // so it never shows up as a place to browse.
                    dirInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                    dirInfo.Attributes &= ~FileAttributes.ReadOnly;
                }

                // An existing backup is kept and never replaced, so the first copy of a file
                // survives later edits. Without this check File.Copy would throw because the
                // target already exists.
                if (!File.Exists(Path.Combine(safeCopyPath, imageName)))
                {
                    File.Copy(Path.Combine(path, imageName), Path.Combine(safeCopyPath, imageName));
                }
            }
            catch (IOException)
            {
                // The message uses only the file name, not its folder.
                var alert = ServiceManager.Resolve<IAlerterService>();
                alert.ShowAlert("An error occurred while trying to move file " + imageName.Split('\\').Last()
                    + " to the safe folder.", "Error moving file to safe folder", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Copies two files into the same hidden folder. Unlike MakeStereoFileSafeCopy, it replaces
        /// copies that already exist, because FileMode.Create truncates them. imageNames must hold
        /// at least two entries, and the caller's array is changed in place.
        /// </summary>
        [Obsolete]
        public static void MakeJpegsSafeCopy(string[] imageNames, string path)
        {
            // When a name has no backslash, LastIndexOf returns -1 and Remove(0, 0) leaves it as
            // it is. Stripping both names is therefore harmless when only one of them has a
            // folder.
            if (imageNames[0].Contains("\\") || imageNames[1].Contains("\\"))
            {
                imageNames[0] = imageNames[0].Remove(0, imageNames[0].LastIndexOf("\\", StringComparison.Ordinal) + 1);
                imageNames[1] = imageNames[1].Remove(0, imageNames[1].LastIndexOf("\\", StringComparison.Ordinal) + 1);
            }

            var newDirPath = Path.Combine(path, "Modified_and_not_saved_IMAGES");

            if (!Directory.Exists(newDirPath))
            {
                var dirInfo = Directory.CreateDirectory(newDirPath);
                dirInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                dirInfo.Attributes &= ~FileAttributes.ReadOnly;
            }

            // One buffer is reused for both files. Each file is read whole with a single Read call
            // into a buffer sized to its length, then written whole to the copy.
            var buffer = new byte[0];

            using (var sourceStream = new FileStream(Path.Combine(path, imageNames[0]), FileMode.Open, FileAccess.Read))
            {
                buffer = new byte[(int)sourceStream.Length];
                sourceStream.Read(buffer, 0, buffer.Length);
            }
            using (var destinationStream = new FileStream(Path.Combine(newDirPath, imageNames[0]), FileMode.Create, FileAccess.Write))
            {
                destinationStream.Write(buffer, 0, buffer.Length);
            }

            using (var sourceStream = new FileStream(Path.Combine(path, imageNames[1]), FileMode.Open, FileAccess.Read))
            {
                buffer = new byte[(int)sourceStream.Length];
                sourceStream.Read(buffer, 0, buffer.Length);
            }
            using (var destinationStream = new FileStream(Path.Combine(newDirPath, imageNames[1]), FileMode.Create, FileAccess.Write))
            {
                destinationStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Finds the JPEG pictures in the file by scanning its bytes, rather than by parsing the MP
        /// index. The file must hold exactly two picture starts. The first picture runs from the
        /// first start to the second, and the second runs to the end of the file. IOException is
        /// swallowed and gives null. A StereoImage named mpoName is built in the finally block, and
        /// only when both bitmaps were decoded.
        /// </summary>
        public static StereoImage LoadMPO(string mpoName, bool loadImageData = false)
        {
            var leftImageData = new BitmapSource[2] { null, null };
            FileStream fs = null;
            byte[] data = null;

            StereoImage ret = null;

            try
            {
                fs = new FileStream(mpoName, FileMode.Open, FileAccess.Read);
                data = new byte[(int)fs.Length];
                fs.Read(data, 0, data.Length);

                var tagIndexes = FindAllJpegTags(data);

                // One start, or three or more, gives null. The early return still runs the finally
                // block, which only closes the stream because no bitmaps exist yet.
                if (tagIndexes.Count != 2)
                {
                    return null;
                }

                // Example: with starts at 0 and 1,500,000 in a 3,000,000-byte file, each slice is
                // 1,500,000 bytes long.
                leftImageData[0] = LoadImage(data, tagIndexes[0], tagIndexes[1] - tagIndexes[0], null, leftImageData[0]);
                leftImageData[1] = LoadImage(data, tagIndexes[1], data.Length - tagIndexes[1], null, leftImageData[1]);
            }
            catch (IOException)
            {
            }
            finally
            {
                // fs is non-null only if the file opened. A failed open leaves nothing to close,
                // and ret stays null.
                if (fs != null)
                {
                    data = null;
                    if (leftImageData[0] != null && leftImageData[1] != null)
                    {
                        // Freezing makes both bitmaps unmodifiable and lets them be used from
                        // threads other than the one that created them.
                        leftImageData[0].Freeze();
                        leftImageData[1].Freeze();

                        fs.Seek(0, SeekOrigin.Begin);
                        var jpgStream = new byte[(int)fs.Length];
                        fs.Read(jpgStream, 0, (int)fs.Length);

                        ret = new StereoImage(mpoName, leftImageData[0], leftImageData[1]);
                        fs.Dispose();
                    }
                    else
                    {
                        fs.Dispose();
                    }

                    // Clears the local references once the StereoImage holds the bitmaps.
                    leftImageData[0] = null;
                    leftImageData[1] = null;
                }
            }
            return ret;
        }


        /// <summary>
        /// Returns the start offsets of the JPEG pictures held in the file: each SOI (FF D8) whose
        /// next marker is APP0 or APP1 (FF E0 or FF E1). The SOI of an Exif thumbnail, which
        /// another marker follows, is not counted.
        /// </summary>
        public static List<int> FindAllJpegTags(byte[] jpegImage)
        {
            var tagIndexes = new List<int>();
            // Three bytes are matched exactly. The fourth byte, the next marker's code, is tested
            // against appTags inside GetJpegEof.
            var soiTag = new byte[] { 0xFF, 0xD8, 0xFF };
            var appTags = new byte[] { 0xE0, 0xE1 };

            // The stop index is the length minus three, so the fourth byte GetJpegEof reads (i +
            // 3) is always inside the array.
            var index = GetJpegEof(jpegImage, soiTag, appTags, 0, jpegImage.Length - soiTag.Length);
            while (index != -1)
            {
                tagIndexes.Add(index);
                // The search resumes one byte past the last match, so every start is reported once
                // and in ascending order.
                index = GetJpegEof(jpegImage, soiTag, appTags, index + 1, jpegImage.Length - soiTag.Length);
            }

            return tagIndexes;
        }

        /// <summary>
        /// Returns the first offset i in [startIndex, stopIndex) where the bytes equal eofTag and
        /// the byte after them equals tag[0] or tag[1], or -1 when no offset matches. Only the
        /// first two entries of tag are consulted.
        /// </summary>
        private static int GetJpegEof(byte[] jpegImage, byte[] eofTag, byte[] tag, int startIndex, int stopIndex)
        {
            for (int i = startIndex; i < stopIndex; i++)
            {
                bool match = true;

                for (int j = 0; j < eofTag.Length; j++)
                {
                    if (jpegImage[i + j] != eofTag[j])
                    {
                        match = false;
                        break;
                    }
                }

                // This check runs even after a mismatch, but it can only clear match. Example: FF
                // D8 FF E1 matches, while FF D8 FF DB does not.
                if (jpegImage[i + eofTag.Length] != tag[0] && jpegImage[i + eofTag.Length] != tag[1])
                {
                    match = false;
                }

                if (match)
                {
                    return i;
                }
            }


            return -1;
        }

        /// <summary>
        /// Decodes count bytes of jpegImage starting at index into a BitmapImage. The MemoryStream
        /// wraps that part of the existing array instead of copying it.
        /// </summary>
        private static BitmapSource LoadImage(byte[] jpegImage, int index, int count, Image image, BitmapSource theImage)
        {
            MemoryStream ms = new MemoryStream(jpegImage, index, count);
            var img = new BitmapImage();
            img.BeginInit();
            img.StreamSource = ms;
            img.EndInit();
            theImage = img;

            return theImage;
        }

        /// <summary>
        /// Loads a stereoscopic image from a specified file.
        /// Use this method to load a stereoscopic image. If the file can be loaded as a stereoscopic image, it returns it.
        /// Otherwise it returns null.
        /// Files that are supported are already predetermined. (MPO, JPS, displayable file types)
        /// Any other file types are not supported and the reason for that is not refusing the
        /// concept of stereoscopic image based on two and only two images - one for each eye.
        /// We can't show a fifth image (some jpg file) into the XAML control we currently support.
        /// </summary>
        /// <param name="fileName">Name of the file to be loaded as a stereoscopic image</param>
        /// <returns>Instance of the stereoscopic image previously loaded.
        /// null if a supported stereoscopic image file could not be loaded to a StereoImage class instance.
        /// </returns>
        public static StereoImage LoadStereoImage(string fileName, bool supressExceptionMessages = false)
        {
            // The extension runs from the last dot and is upper-cased, so "a.Mpo" goes to the MPO
            // branch. A name with no dot makes Substring(-1) throw ArgumentOutOfRangeException.
            var extension = fileName.Substring(fileName.LastIndexOf('.')).ToUpper();

            if (extension.Equals(".MPO"))
            {
                try
                {
                    // A null returned by the importer is passed straight back. Only an
                    // InvalidOperationException leads to the byte-scanning LoadMPO fallback below.
                    return new MultiplePictureObjectImport(fileName).LoadMPO();
                }
                catch (InvalidOperationException)
                {
                    if (!supressExceptionMessages)
                    {
                        var alert = ServiceManager.Resolve<IAlerterService>();
                        alert.ShowAlert("An error occurred while trying to load file " + fileName.Split('\\').Last(),
                            "MPO file invalid or corrupted", MessageBoxButton.OK);
                    }
                }
                // Runs only after the importer threw. Any alert has already been shown by then,
                // and the fallback can still return a usable image.
                return LoadMPO(fileName, true);
            }
            else if (extension.Equals(".JPG") || extension.Equals(".JPEG"))
            {
                try
                {
                    // .jpg and .jpeg files are treated as side-by-side JPS pictures. The alert in
                    // this branch is shown even when supressExceptionMessages is true, and the
                    // method then returns null.
                    return new StereoJpegImageImport(fileName).LoadJPS(false);
                }
                catch (InvalidOperationException)
                {
                    var alert = ServiceManager.Resolve<IAlerterService>();
                    alert.ShowAlert("An error occurred while trying to load file " +
                        fileName.Split('\\').Last(), "Invalid JPS format", MessageBoxButton.OK);
                }
            }
            else if (extension.Equals(".JPS"))
            {
                // A null result falls through to the final return null.
                var image = new StereoJpegImageImport(fileName).TryLoadJPS();
                if (image != null)
                {
                    return image;
                }
            }

            // Other extensions, and the failures of the branches above that do not return, end
            // here.
            return null;
        }

        /// <summary>
        /// Re-encodes source as a JPEG in memory at the encoder's default quality, then decodes it
        /// into a new BitmapImage. Every exception is swallowed, so the caller gets null or the
        /// BitmapImage created before the failure.
        /// </summary>
        public static BitmapImage ConvertSourceToImage(BitmapSource source)
        {
            BitmapImage bi = null;

            try
            {
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                MemoryStream ms = new MemoryStream();
                bi = new BitmapImage();

                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(ms);

                bi.BeginInit();
                // ToArray copies the bytes, so disposing ms afterwards does not touch the stream
                // the image decodes from.
                bi.StreamSource = new MemoryStream(ms.ToArray());
                bi.EndInit();

                ms.Dispose();
            }
            catch (Exception)
            {
                //no luck
            }

            return bi;
        }

        /// <summary>
        /// Tries to load a stereoscopic image from the specified path. If the path (string) does not correspond to a file system location, it returns null.
        /// If the file path is correct, this method iterates trough all the subdirectories and tries to load the first occurrence of a stereoscopic image.
        /// </summary>
        /// <param name="currentDirectoryPath">File system path to start looking from for a stereoscopic image.</param>
        /// <param name="fromNextDirectory">Set true to go forward, false to go backwards</param>
        public static StereoImage GetStereoImageFromOtherDirectory(string currentDirectoryPath, bool fromNextDirectory = true)
        {
            // Paths of four characters or fewer return null. A drive root such as "C:\\" has
            // three.
            if (!Directory.Exists(currentDirectoryPath) || currentDirectoryPath.Length <= 4)
            {
                return null;
            }
            // Assumes a trailing separator: "C:\\Photos\\Trip1\\" gives "C:\\Photos\\Trip1" as the
            // current folder and "C:\\Photos\\" as the parent. Only folders beside the current one
            // are searched, not their subfolders.
            currentDirectoryPath = currentDirectoryPath.Remove(currentDirectoryPath.Length - 1);
            var cutDirectoryPath = currentDirectoryPath;
            currentDirectoryPath = currentDirectoryPath.Remove(currentDirectoryPath.LastIndexOf('\\') + 1);

            var dirs = new DirectoryInfo(currentDirectoryPath).EnumerateDirectories().ToList();

            // The current folder is matched by its exact FullName. If no folder matches, the index
            // is -1, so the forward search starts at the first sibling and the backward loop never
            // runs.
            var currentlyDisplayedDir = dirs.FirstOrDefault(dir => dir.FullName.Equals(cutDirectoryPath));
            var currentIndex = dirs.IndexOf(currentlyDisplayedDir);

            if (fromNextDirectory)
            {
                for (var dirIndex = currentIndex + 1; dirIndex < dirs.Count; dirIndex++)
                {
                    // System and hidden folders are skipped, including the hidden safe-copy
                    // folder.
                    if ((dirs[dirIndex].Attributes & FileAttributes.System) != 0)
                    {
                        continue;
                    }
                    if ((dirs[dirIndex].Attributes & FileAttributes.Hidden) != 0)
                    {
                        continue;
                    }

                    var files = dirs[dirIndex].GetFiles();

                    // Loads the first file whose extension qualifies. If that file fails to load,
                    // null is returned without trying further folders.
                    if (files.Any(FileIsStereoscopicImage))
                    {
                        return LoadStereoImage(files.First(FileIsStereoscopicImage).FullName);
                    }
                }
            }
            else
            {
                for (var dirIndex = currentIndex - 1; dirIndex >= 0; dirIndex--)
                {
                    if ((dirs[dirIndex].Attributes & FileAttributes.System) != 0)
                    {
                        continue;
                    }
                    if ((dirs[dirIndex].Attributes & FileAttributes.Hidden) != 0)
                    {
                        continue;
                    }

                    // The reversed listing makes the backward search land on the last qualifying
                    // file of the earlier folder.
                    var files = dirs[dirIndex].GetFiles().Reverse().Where(FileIsStereoscopicImage).ToList();

                    if (files.Any(FileIsStereoscopicImage))
                    {
                        return LoadStereoImage(files.First(FileIsStereoscopicImage).FullName);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Every listing and navigation method here uses this as its filter. The extension is
        /// lower-cased, so the match ignores case.
        /// </summary>
        public static bool FileIsStereoscopicImage(FileInfo file)
        {
            // .jpg, .jpeg, .jps and .mpo count by extension alone. The side-by-side test of
            // DisplayedItem.ItemContainsJustSingleJpeg does not apply to an .mpo, whose first
            // picture is one eye only.
            var extension = file.Extension.ToLower();
            switch (extension)
            {
                case ".jpg":
                case ".jpeg":
                case ".jps":
                case ".mpo":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns text such as " (3. / 10.)": the 1-based position of the file among the stereo
        /// files in the folder, then their count. directoryPath must end with a separator because
        /// fileName is appended to it directly.
        /// </summary>
        public static string GetPositionOfCurrentImage(string directoryPath, string fileName)
        {
            if (!Directory.Exists(directoryPath))
            {
                // A missing folder gives just "?", without the parentheses.
                return "?";
            }

            var directory = new DirectoryInfo(directoryPath);
            var files = directory.EnumerateFiles().Where(FileIsStereoscopicImage).ToList();

            var currentFilePosition = "?";

            if (File.Exists(directoryPath + fileName))
            {
                // If the file exists but is not in the list, for example because its extension
                // does not qualify, IndexOf returns -1 and the position shows as "0".
                var index = files.IndexOf(files.FirstOrDefault(file => file.FullName.Equals(directoryPath + fileName)));
                index++;
                currentFilePosition = index.ToString(CultureInfo.InvariantCulture);
            }

            return string.Format(" ({0}. / {1}.)", currentFilePosition, files.Count);
        }

        public static string GetPositionOfCurrentImage(string fullFilePath)
        {
            // Splits at the last backslash: "C:\\P\\a.mpo" becomes "C:\\P\\" and "a.mpo".
            return GetPositionOfCurrentImage(fullFilePath.Remove(fullFilePath.LastIndexOf("\\", StringComparison.Ordinal) + 1), fullFilePath.Remove(0, fullFilePath.LastIndexOf("\\", StringComparison.Ordinal) + 1));
        }

        public static StereoImage GetNextPicture(string path, string currentName, bool makeSafeCopy)
        {
            // Moves exactly one file forward.
            return GetNextPicture(path, currentName, makeSafeCopy, 1);
        }

        /// <summary>
        /// Finds currentName in the stereo files, listed in enumeration order, and advances
        /// position entries. It then skips single-picture JPEG files and loads the file it lands
        /// on. Example: with a, b and c listed, starting at a with position 2 lands on c. An
        /// unmatched name, or running past the end, gives null.
        /// </summary>
        public static StereoImage GetNextPicture(string path, string currentName, bool makeSafeCopy, int position)
        {
            if (currentName.Contains("\\"))
            {
                currentName = currentName.Remove(0, currentName.LastIndexOf("\\", StringComparison.Ordinal) + 1);
            }

            var dir = new DirectoryInfo(path);

            var dirEnums = dir.EnumerateFiles().Where(FileIsStereoscopicImage).ToList().GetEnumerator();
            while (dirEnums.MoveNext())
            {
                var cut = dirEnums.Current.Name;
                // Example: "IMG_01.MPO" gives "IMG_01", so a currentName without its extension
                // still matches.
                if (cut.Contains("."))
                {
                    cut = cut.Remove(cut.LastIndexOf(".", StringComparison.Ordinal));
                }

                if (dirEnums.Current.Name.Equals(currentName) || cut.Equals(currentName))
                {
                    // A position of zero or less stays on the matched file.
                    while (position > 0)
                    {
                        if (!dirEnums.MoveNext())
                        {
                            return null;
                        }
                        position--;
                    }

                    // Skips .jpg, .jpeg and .jps files holding one picture rather than two side by
                    // side; reaching the end while skipping returns null.
                    while (!dirEnums.Current.Name.ToLower().EndsWith(".mpo") &&
                        DisplayedItem.ItemContainsJustSingleJpeg(dirEnums.Current.FullName))
                    {
                        if (!dirEnums.MoveNext())
                        {
                            return null;
                        }
                    }

                    // Landing on the file passed in returns null. This can happen with position 0
                    // when currentName includes the extension.
                    if (currentName.Equals(dirEnums.Current.Name))
                    {
                        return null;
                    }

                    if (makeSafeCopy)
                    {
                        // The backup is taken from path using only the bare file name.
                        MakeStereoFileSafeCopy(dirEnums.Current.Name, path);
                    }

                    return LoadStereoImage(dirEnums.Current.FullName);
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetNextPicture, run over a reversed listing, so the step after the match
        /// reaches the previous file. The step is always one.
        /// </summary>
        public static StereoImage GetPreviousPicture(string path, string currentName, bool makeSafeCopy)
        {
            if (currentName.Contains("\\"))
            {
                currentName = currentName.Remove(0, currentName.LastIndexOf("\\", StringComparison.Ordinal) + 1);
            }

            var dir = new DirectoryInfo(path);

            // The reversal comes before filtering, so the list runs from the last file to the
            // first.
            var dirEnums = dir.EnumerateFiles().Reverse().Where(FileIsStereoscopicImage).ToList().GetEnumerator();
            while (dirEnums.MoveNext())
            {
                var cut = dirEnums.Current.Name;
                if (cut.Contains("."))
                {
                    cut = cut.Remove(cut.LastIndexOf(".", StringComparison.Ordinal));
                }

                if (dirEnums.Current.Name.Equals(currentName) || cut.Equals(currentName))
                {
                    break;
                }
            }

            // If the current file was first in the folder, or was never found and the loop used up
            // the list, this returns null.
            if (!dirEnums.MoveNext())
            {
                return null;
            }

            while (!dirEnums.Current.Name.ToLower().EndsWith(".mpo") && DisplayedItem.ItemContainsJustSingleJpeg(dirEnums.Current.FullName))
            {
                if (!dirEnums.MoveNext())
                {
                    return null;
                }
            }

            if (currentName.Equals(dirEnums.Current.Name))
            {
                return null;
            }

            if (makeSafeCopy)
            {
                MakeStereoFileSafeCopy(dirEnums.Current.Name, path);
            }

            return LoadStereoImage(dirEnums.Current.FullName);
        }

        /// <summary>
        /// Writes the left and right halves as two JPEG files named from the image name with the
        /// left and right postfixes added. The user is asked before existing files are overwritten.
        /// Every exception, including the one thrown below for a missing half, becomes a generic
        /// alert and a false result.
        /// </summary>
        public static bool Save2JPGs(StereoImage mpoToSave, string currentPath)
        {
            try
            {
                if (mpoToSave.LeftImage == null || mpoToSave.RightImage == null)
                {
                    throw new InvalidOperationException("MPO image that needs to be saved was not loaded completely and correctly.");
                }

                string imgName;
                if (mpoToSave.ImageName.Split('\\').Last().Contains("."))
                {
                    // The file name is cut at its last dot: "IMG_01.MPO" becomes "IMG_01", and a
                    // dot in a folder name is kept.
                    imgName = mpoToSave.ImageName.Substring(0, mpoToSave.ImageName.LastIndexOf('.'));
                }
                else
                {
                    imgName = mpoToSave.ImageName;
                }
                // Contains finds the postfix anywhere in imgName, and Remove then drops the last
                // five characters for the left postfix or six for the right.
                if (imgName.Contains(UserSettings.SettingsContainer.c_LeftImgPostfix))
                {
                    imgName = imgName.Remove(imgName.Length - 5);
                }
                else if (imgName.Contains(UserSettings.SettingsContainer.c_RightImgPostfix))
                {
                    imgName = imgName.Remove(imgName.Length - 6);
                }
                // A bare name is prefixed with currentPath, which must end with a separator.
                if (!imgName.Contains("\\"))
                {
                    imgName = currentPath + imgName;
                }

                string theOtherImgName = imgName;

                imgName = imgName + UserSettings.SettingsContainer.c_LeftImgPostfix + ".jpg";
                theOtherImgName = theOtherImgName + UserSettings.SettingsContainer.c_RightImgPostfix + ".jpg";

                // Answering No cancels and returns false. Any other answer overwrites both files.
                if (File.Exists(imgName) || File.Exists(theOtherImgName))
                {
                    var alert = ServiceManager.Resolve<IAlerterService>();
                    if (
                        alert.ShowAlert(
                            string.Format("File with a JPG left eye image already exists in the current directory: {0} and / or the file with a JPG right eye image already exists in the current directory: {1}. Overwrite?", imgName, theOtherImgName),
                            "Overwrite files?", MessageBoxButton.YesNo, false, mpoToSave) == MessageBoxResult.No)
                    {
                        return false;
                    }
                }

                // Writes watermarked copies. SaveJpegFilesWithOriginalColors is the variant that
                // writes the halves unchanged.
                SaveJpegFiles(mpoToSave, imgName, theOtherImgName);
                return true;
            }
            catch (Exception)
            {
                var alert = ServiceManager.Resolve<IAlerterService>();
                alert.ShowAlert("Image could not be saved.", "Error while saving", MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Encodes each half at JPEG quality 100 into memory, then writes the bytes out. The left
        /// half goes to saveAs and the right half to saveAs2, and FileMode.Create replaces existing
        /// files.
        /// </summary>
        private static void SaveJpegFilesWithOriginalColors(StereoImage stereoImgToSave, string saveAs, string saveAs2)
        {
            using (var fileStream = new FileStream(saveAs, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                var memStream = new MemoryStream();
                var encoder = new JpegBitmapEncoder();
                encoder.QualityLevel = 100;
                var frame = BitmapFrame.Create(stereoImgToSave.LeftImage);
                encoder.Frames.Add(frame);
                encoder.Save(memStream);

                var buffer = memStream.ToArray();
                fileStream.Write(buffer, 0, buffer.Length);
            }

            using (var fileStream = new FileStream(saveAs2, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                var memStream = new MemoryStream();
                var encoder = new JpegBitmapEncoder();
                encoder.QualityLevel = 100;
                var frame = BitmapFrame.Create(stereoImgToSave.RightImage);
                encoder.Frames.Add(frame);
                encoder.Save(memStream);

                var buffer = memStream.ToArray();
                fileStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Same output as SaveJpegFilesWithOriginalColors, except that each half first passes
        /// through GetBitmapSourceFromBitmapSource and so carries the watermark.
        /// </summary>
        private static void SaveJpegFiles(StereoImage stereoImgToSave, string saveAs, string saveAs2)
        {
            var leftImage = GetBitmapSourceFromBitmapSource(stereoImgToSave.LeftImage);
            var rightImage = GetBitmapSourceFromBitmapSource(stereoImgToSave.RightImage);

            using (var fileStream = new FileStream(saveAs, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                var memStream = new MemoryStream();
                var encoder = new JpegBitmapEncoder();
                encoder.QualityLevel = 100;
                var frame = BitmapFrame.Create(leftImage);
                encoder.Frames.Add(frame);
                encoder.Save(memStream);

                var buffer = memStream.ToArray();
                fileStream.Write(buffer, 0, buffer.Length);
            }

            using (var fileStream = new FileStream(saveAs2, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                var memStream = new MemoryStream();
                var encoder = new JpegBitmapEncoder();
                encoder.QualityLevel = 100;
                var frame = BitmapFrame.Create(rightImage);
                encoder.Frames.Add(frame);
                encoder.Save(memStream);

                var buffer = memStream.ToArray();
                fileStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Draws the image at its pixel size and puts Watermark.png over the lower right. Example:
        /// for 1000×800 the watermark sits at (600, 480) and is 300×240, leaving a 10% margin on
        /// the right and bottom. Rendering at 96 DPI makes one unit one pixel, so the result keeps
        /// the source's pixel dimensions.
        /// </summary>
        private static BitmapSource GetBitmapSourceFromBitmapSource(BitmapSource img)
        {
            var imageToTransform = BitmapFrame.Create(img);
            // The pack URI is built from the executing assembly's name, so the resource must be
            // Img/Watermark.png inside that assembly.
            var imageWatermark = BitmapFrame.Create(new BitmapImage(new Uri("pack://application:,,," + "/" +
                Assembly.GetExecutingAssembly().GetName().Name + ";component/Img" + "/Watermark.png", UriKind.Absolute)));

            var visual = new DrawingVisual();

            using (var context = visual.RenderOpen())
            {
                context.DrawImage(imageToTransform, new System.Windows.Rect(0, 0, imageToTransform.PixelWidth, imageToTransform.PixelHeight));
                context.DrawImage(imageWatermark, new System.Windows.Rect((0.6) * imageToTransform.PixelWidth, (0.6) * imageToTransform.PixelHeight, (0.3) * imageToTransform.PixelWidth, (0.3) * imageToTransform.PixelHeight));
            }

            var result = new RenderTargetBitmap(imageToTransform.PixelWidth, imageToTransform.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            result.Render(visual);

            return result;
        }

        /// <summary>
        /// Loads a JPEG image from the given path to a BitmapSource and the returns the BitmapSource to the caller.
        /// </summary>
        public static BitmapSource LoadSingleJPG(string imgName)
        {
            // A missing file gives null without an alert.
            if (!File.Exists(imgName))
            {
                return null;
            }

            BitmapImage img;
            try
            {
                // new Uri(string) needs an absolute path and throws UriFormatException for a
                // relative one. Only IOException is caught below.
                img = new BitmapImage(new Uri(imgName));
            }
            catch (IOException)
            {
                var alert = ServiceManager.Resolve<IAlerterService>();
                alert.ShowAlert("An error occurred while trying to load file " + imgName.Split('\\').Last(), "Error while loading!", MessageBoxButton.OK);
                return null;
            }

            return img;
        }

        public static StereoImage Load2JPGs(string leftImgPath, string rightImgPath)
        {
            // Both files must exist, otherwise null is returned.
            if (!File.Exists(leftImgPath) || !File.Exists(rightImgPath))
            {
                return null;
            }

            var proposedImageName = leftImgPath;
            // The name is the left path without its extension. A path with no dot makes Substring
            // throw.
            proposedImageName = proposedImageName.Substring(0, proposedImageName.LastIndexOf('.'));

            if (!new DirectoryInfo(leftImgPath.Substring(0, leftImgPath.LastIndexOf('\\') + 1)).Exists)
            {
                return null;
            }

            // Strips one trailing left or right marker, so the left image's base name names the
            // pair.
            proposedImageName = NormalizeImgName(proposedImageName);
            StereoImage loaded2JpgMpo = null;

            try
            {
                loaded2JpgMpo = new StereoImage(proposedImageName, new BitmapImage(new Uri(leftImgPath)), new BitmapImage(new Uri(rightImgPath)));
            }
            catch (IOException)
            {
                // IOException from either image gives an alert and a null result.
                ServiceManager.Resolve<IAlerterService>().ShowAlert(
                    "Couldn't load images! MPO image not loaded!", "Error!", MessageBoxButton.OK);
            }

            return loaded2JpgMpo;
        }

        /// <summary>
        /// When ".mpo" or ".jps" appears anywhere in the lower-cased name, the last four characters
        /// are dropped before normalizing. Example: "C:\\P\\IMG_01.MPO" becomes "C:\\P\\IMG_01".
        /// </summary>
        public static string NormalizeImgNameWithExtension(string imgName)
        {
            if (imgName.ToLower().Contains(".mpo"))
            {
                return NormalizeImgName(imgName.Remove(imgName.Length - 4));
            }
            else if (imgName.ToLower().Contains(".jps"))
            {
                return NormalizeImgName(imgName.Remove(imgName.Length - 4));
            }

            return NormalizeImgName(imgName);
        }

        /// <summary>
        /// Tests suffixes in a fixed order and removes only the first one that matches. Example:
        /// "a_L.mpo" loses only ".mpo" and becomes "a_L". The "_l" and "_r" checks come before the
        /// lone "l" and "r" checks, so "x_l" becomes "x" and not "x_".
        /// </summary>
        public static string NormalizeImgName(string imgName)
        {
            if (imgName.ToLower().EndsWith(UserSettings.SettingsContainer.c_RightImgPostfix))
            {
                if (imgName.Length > 6)
                {
                    return imgName.Substring(0, imgName.Length - 6);
                }
            }
            if (imgName.ToLower().EndsWith(UserSettings.SettingsContainer.c_LeftImgPostfix))
            {
                if (imgName.Length > 5)
                {
                    return imgName.Substring(0, imgName.Length - 5);
                }
            }
            if (imgName.ToLower().EndsWith(UserSettings.SettingsContainer.c_RightImgPostfixLowerCase))
            {
                if (imgName.Length > 6)
                {
                    return imgName.Substring(0, imgName.Length - 6);
                }
            }
            if (imgName.ToLower().EndsWith(UserSettings.SettingsContainer.c_LeftImgPostfixLowerCase))
            {
                if (imgName.Length > 5)
                {
                    return imgName.Substring(0, imgName.Length - 5);
                }
            }

            // Extensions are tested only after the postfixes, and one suffix is removed per call.
            if (imgName.ToLower().EndsWith(".mpo"))
            {
                if (imgName.Length > 4)
                {
                    return imgName.Substring(0, imgName.Length - 4);
                }
            }
            if (imgName.ToLower().EndsWith(".jps"))
            {
                if (imgName.Length > 4)
                {
                    return imgName.Substring(0, imgName.Length - 4);
                }
            }

            // When a length guard fails, the later checks still run. "_L" fails this guard, but it
            // also ends with "l", so it becomes "_".
            if (imgName.ToLower().EndsWith("_l"))
            {
                if (imgName.Length > 2)
                {
                    return imgName.Substring(0, imgName.Length - 2);
                }
            }
            if (imgName.ToLower().EndsWith("_r"))
            {
                if (imgName.Length > 2)
                {
                    return imgName.Substring(0, imgName.Length - 2);
                }
            }

            // A lone trailing letter is removed too: "IMG_01L" becomes "IMG_01".
            if (imgName.ToLower().EndsWith("l"))
            {
                if (imgName.Length > 1)
                {
                    return imgName.Substring(0, imgName.Length - 1);
                }
            }
            if (imgName.ToLower().EndsWith("r"))
            {
                if (imgName.Length > 1)
                {
                    return imgName.Substring(0, imgName.Length - 1);
                }
            }

            return imgName;
        }

        /// <summary>
        /// Opens the file with FileShare.Read, copies it into a MemoryStream, decodes it and
        /// freezes the result.
        /// </summary>
        [Obsolete]
        private static BitmapSource LoadBitmapAsReadOnly(string path)
        {
            var img = new BitmapImage();
            var ms = new MemoryStream();
            using (Stream stream = File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, FileShare.Read))
            {
                ms.SetLength(stream.Length);
                // Writing through GetBuffer does not move Position, which stays at 0, so the
                // decoder reads from the first byte.
                stream.Read(ms.GetBuffer(), 0, (int)stream.Length);
                ms.Flush();
            }
            img.BeginInit();
            img.StreamSource = ms;
            img.EndInit();
            img.Freeze();

            ms.Close();
            return img;
        }
    }

}
