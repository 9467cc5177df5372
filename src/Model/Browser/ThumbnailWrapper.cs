/*
 * Holds a thumbnail image with a text string, a file name and a left/right flag; only the file
 * name can change after construction.
 */
using System.Windows.Media;

namespace MPO_Editor.Model.Browser {
  public class ThumbnailWrapper {
    public ThumbnailWrapper(ImageSource thumbnail, string originalImgInfo, bool isLeftOne) {
      Thumbnail = thumbnail;
      OriginalImageInfo = originalImgInfo;
      IsLeftOne = isLeftOne;
      // Starts with an empty name rather than null.
      FileName = "";
    }
    public ThumbnailWrapper(ImageSource thumbnail, string originalImgInfo, string fileName, bool isLeftOne) {
      Thumbnail = thumbnail;
      OriginalImageInfo = originalImgInfo;
      FileName = fileName;
      IsLeftOne = isLeftOne;
    }

    public ImageSource Thumbnail { get; private set; }

    public string OriginalImageInfo { get; private set; }

    /// <summary>
    /// The only publicly settable property, so a name can be added later to an instance made with
    /// the three-argument constructor.
    /// </summary>
    public string FileName { get; set; }

    public bool IsLeftOne { get; private set; }
  }
}
