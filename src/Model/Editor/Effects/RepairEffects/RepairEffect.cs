/*
 * Lets the user edit a cropped work area of the current stereo image and pastes the edited area
 * back onto the full-size image. SelectWorkArea stores the current history image as OriginalImg,
 * runs the smart crop, and if a crop was made, opens a RepairView on the cropped image with this
 * effect. SaveEffect draws each eye of the edited image over the matching eye of OriginalImg at
 * CroppedRect. It then reverts the newest history entry and applies the merged image as a repair
 * effect. OriginalImg and CroppedRect come from SelectWorkArea, so it must run before SaveEffect.
 */
using MPO_Editor.Model.StereoImages;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.ViewModels.Editor.Effects;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.Effects.EffectsHistory;
using MPO_Editor.Services.Loading;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Views.Editor;


namespace MPO_Editor.Model.Editor.Effects.RepairEffects
{
    public class RepairEffect : IEffect
    {
        public RepairEffect(SmartCropViewModel instance)
        {
            EffectName = EffectName.Clone;
            Instance = instance;
        }


        #region Properties
        public SmartCropViewModel Instance { get; private set; }

        public StereoImage OriginalImg { get; private set; }

        public RawStereoImage ZoomedImg { get; private set; }

        public Int32Rect CroppedRect { get; private set; }

        public EffectName EffectName { get; private set; }
        #endregion

        public void SelectWorkArea()
        {
            Instance.ShowZoomMessage = true;

            var historyService = ServiceManager.Resolve<IEffectsHistoryService>();
            // Taken before the crop runs, so it holds the uncropped image that MergeWorkArea later
            // draws underneath the edit.
            OriginalImg = historyService.GetCurrentImage();

            Instance.InitiateSmartCropCommand.Execute(null);
            if (Instance.ImgIsCropped == true)
            {
                CroppedRect = Instance.CroppedRect;
                // Read again after the crop, so this is the history's current image once the crop
                // command has run.
                var readyImage = historyService.GetCurrentImage();
                ServiceManager.Resolve<ILoadingOverlayService>().Start(Texts.Loading_Descr, false);
                var resetRepairView = new RepairView(readyImage, this);
                // The overlay is stopped before ShowDialog, which blocks until the dialog closes.
                ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                resetRepairView.ShowDialog();
            }

            Instance.ShowZoomMessage = false;
        }

        public void RemoveSmartCropEffect()
        {
            var historyService = ServiceManager.Resolve<IEffectsHistoryService>();
            // Count - 1 is the index of the most recently applied effect, which is the smart crop
            // when called right after a crop.
            historyService.RevertChangesToEffect(historyService.ListAllAppliedEffects().Count - 1);
        }

        public void SaveEffect(StereoImage editedImg)
        {
            ServiceManager.Resolve<ILoadingOverlayService>().Start(Texts.Loading_Descr, false);

            // Merging uses the stored OriginalImg, so it does not depend on the history entries
            // reverted below.
            var mergedImage = MergeWorkArea(editedImg);
            var settings = new RepairSettings(Texts.Effect_Repair);

            RemoveSmartCropEffect();

            ServiceManager.Resolve<IEffectsProviderService>().ApplyEffect(this, mergedImage, settings);

            ServiceManager.Resolve<ILoadingOverlayService>().Stop();
        }

        protected StereoImage MergeWorkArea(StereoImage editedImg)
        {
            var leftBitmap = CreateRenderTargetBitmap(editedImg.LeftImage);
            var rightBitmap = CreateRenderTargetBitmap(editedImg.RightImage, false);
            
            var stereo = new StereoImage(OriginalImg.ImageName, leftBitmap, rightBitmap);
            return stereo;
        }

        private RenderTargetBitmap CreateRenderTargetBitmap(BitmapSource src, bool isLeft = true)
        {
            var copiedImg = BitmapFrame.Create(src);
            BitmapFrame originalImg;

            if (isLeft)
            {
                originalImg = BitmapFrame.Create(OriginalImg.LeftImage);
            }
            else
            {
                originalImg = BitmapFrame.Create(OriginalImg.RightImage);
            }

            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                // Drawn at its pixel size, so the original's own DPI does not change its size on
                // the 96 DPI canvas.
                dc.DrawImage(originalImg, new Rect(0, 0, originalImg.PixelWidth, originalImg.PixelHeight));
                // The edit is scaled into the crop box: with CroppedRect (100, 50, 200, 150) it
                // fills the 200×150 area starting at x 100, y 50.
                dc.DrawImage(copiedImg, new Rect(CroppedRect.X, CroppedRect.Y, CroppedRect.Width, CroppedRect.Height));
            }
            // At 96 DPI one drawing unit is one pixel, so the result has the original's pixel
            // size.
            RenderTargetBitmap result = new RenderTargetBitmap(originalImg.PixelWidth, originalImg.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            result.Render(drawingVisual);

            return result;
        }
    }
}
