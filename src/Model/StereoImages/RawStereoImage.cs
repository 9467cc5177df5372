/*
 * Holds the pair's name and the raw channel planes for both views of a stereo pair, converting
 * both bitmaps concurrently, and turns them back into a StereoImage through GetStereoImage.
 */
using System.Threading.Tasks;

namespace MPO_Editor.Model.StereoImages
{
    /// <summary>
    /// Container for raw MPO image data;
    /// </summary>
    public class RawStereoImage
    {
	    /// <summary>
	    /// With useCurrentSynchronizationContext both conversions are scheduled on the caller's
	    /// synchronization context, and FromCurrentSynchronizationContext throws if there is none.
	    /// Parallel.Invoke blocks until both conversions finish, so both properties are set when
	    /// this returns.
	    /// </summary>
	    public RawStereoImage(StereoImage stereoImage, bool useCurrentSynchronizationContext = false)
	    {
		    Name = stereoImage.ImageName;
		    if (useCurrentSynchronizationContext)
		    {
					var options = new ParallelOptions { TaskScheduler = TaskScheduler.FromCurrentSynchronizationContext() };
					Parallel.Invoke(options,
				   () => LeftImageData = new RawImageData(stereoImage.LeftImage),
				   () => RightImageData = new RawImageData(stereoImage.RightImage));	
			    
		    }
		    else
		    {
			    Parallel.Invoke(
				    () => LeftImageData = new RawImageData(stereoImage.LeftImage),
				    () => RightImageData = new RawImageData(stereoImage.RightImage));
						
		    }

	    }
		
        public string Name { get; set; }
        public RawImageData LeftImageData { get; set; }
        public RawImageData RightImageData { get; set; }

        /// <summary>
        /// Every call builds new bitmaps from the current planes, so plane edits made beforehand
        /// show up in the result.
        /// </summary>
        public StereoImage GetStereoImage()
        {
            var leftImage = LeftImageData.GetBitmap();
            var rightImage = RightImageData.GetBitmap();
            return new StereoImage(Name, leftImage, rightImage);
        }
    }
}
