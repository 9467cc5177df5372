/*
 * Lets the user drag out a rectangular selection over a stereo image, resize it by a side or move
 * it whole, and then crop both the left and right images of the pair to it. The image is mapped
 * onto an area half the primary screen's width and the full screen height. Mouse handlers keep the
 * selection in those screen units, with initialPosition as the top-left corner and the crop
 * rectangle as the size. They mirror it into Dimensions, an image-pixel rectangle, by scaling with
 * the image's pixel size over that area. Init must run first, then EffectInitialization,
 * MouseDown, MouseMove and MouseUp to draw, Adjustments for side or middle drags, and ApplyEffect
 * to crop and record the result in the effects history service.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.Editor.Settings;
using MPO_Editor.Model.Editor.Settings.SelectionEffects;
using MPO_Editor.Model.IO;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Services.Effects.EffectsHistory;


namespace MPO_Editor.Model.Editor.Effects.SelectionEffects
{
    public class CropEffect : ISelectionEffect, IEffect
    {
        /// <summary>
        /// Arms Move: while false, the next Move call only sets it to true and records the pointer,
        /// so the first drag step after SetMove shifts nothing; SetMove clears it again.
        /// </summary>
        private bool isFirst;
        /// <summary>
        /// Pixel width and height of the left image of the current stereo image, read once in the
        /// constructor; every screen-to-image conversion multiplies by these and divides by half
        /// the screen width or the full screen height. Stays zero if the history service had no
        /// current image.
        /// </summary>
        private System.Windows.Size originalImageSize;
        /// <summary>
        /// Selection size in screen units, of which only Width and Height are used; null means no
        /// selection, which makes MouseMove return null and ApplyEffect skip cropping. Created by
        /// MouseDown, cleared by CancelSelection and ApplyEffect.
        /// </summary>
        private Rectangle crop;
        /// <summary>
        /// Top-left corner of the selection in screen units; moved by Move and by the left and
        /// upper sliders, and added to the crop size to get the bottom-right corner.
        /// </summary>
        private Point initialPosition;
        /// <summary>
        /// Pointer position of the last accepted step, from which deltas are measured. (0,0) is a
        /// reset marker that Adjustments replaces with the current pointer. Steps rejected by Move
        /// or the sliders leave it untouched, so the next delta is measured from the last accepted
        /// position.
        /// </summary>
        private Point previosPosition;
        /// <summary>
        /// Callback stored by Init and invoked by ApplyEffect after the history entry is written;
        /// ApplyEffect calls it with no null check, so Init has to run first.
        /// </summary>
        private Action applyCropActino;
        /// <summary>
        /// Ratio name such as "Custom", "Original" or "16:9", set by ResetDimensions, MouseMove and
        /// Adjustments and read with Equals by NormalizeDimensions and the deltaY Adjust, so it
        /// must be set before those run.
        /// </summary>
        private string ratio;

        public Effects.EffectName EffectName
        {
            get;
            private set;
        }
        /// <summary>
        /// Selection in image pixels. X and Y follow the corner at each step, but Width and Height
        /// are only provisional while dragging; NormalizeDimensions rebuilds them from
        /// initialPosition and crop when the effect is applied.
        /// </summary>
        public Int32Rect Dimensions
        {
            get;
            private set;
        }

        
        /// <summary>
        /// If the history service has no current image, the constructor returns right after setting
        /// EffectName, leaving the mode flags, selectedSide, Dimensions and originalImageSize at
        /// their defaults.
        /// </summary>
        public CropEffect()
        {
            this.EffectName = Effects.EffectName.Crop;
            StereoImage originalImage = ServiceManager.Resolve<IEffectsHistoryService>().GetCurrentImage();
            if (originalImage == null)
                return;
            this.originalImageSize = new System.Windows.Size(originalImage.LeftImage.PixelWidth, originalImage.LeftImage.PixelHeight);

            MakeSelection = false;
            AdjustSelection = false;
            isFirst = false;
            previosPosition = new Point(0.0, 0.0);
            selectedSide = SelectedSide.NONE;
            Dimensions = new Int32Rect();
            
        }

        //this is just a setup for the command to be applaed later.
        public void Init(Action applyCropAction)
        {
            // The history entry written here carries no image and whatever Dimensions holds at
            // this moment; ApplyEffect later assigns a new entry holding the cropped image and the
            // final rectangle.
            this.applyCropActino = applyCropAction;
            //this sets up the command that is to be registered after the application of the trim
            ServiceManager.Resolve<IEffectsHistoryService>().AppliedEffect 
                = new AppliedEffect(null,EffectName.Crop,new CropSettings(Dimensions));
        }

        public bool MakeSelection
        {
            get;
            set;
        }

        public bool AdjustSelection
        {
            get;
            set;
        }

        public Border Border
        {
            get;
            set;
        }
        public Rectangle selectionRectangle
        {
            get;
            set;
        }
        public Rectangle selectionRectangle2
        {
            get;
            set;
        }
        public Point leftSidePreviousPosition
        {
            get;
            set;
        }

        public SelectedSide selectedSide
        {
            get;
            set;
        }

        //if selection is being made, starting postion is returned (when screen is still 50%)
        public double GetInitialPosition(char coordinate)
        {
            // Only uppercase 'X' and 'Y' are recognised; any other character yields -1.
            if(coordinate == 'X')
                return this.initialPosition.X;
            else if(coordinate == 'Y')
                return this.initialPosition.Y;

            return -1;
        }

        //current dimensions are returned (location related to 50% screen)
        public double GetDimensions(string dimension)
        {
            // The size is in screen units, not image pixels; the match is case-sensitive, so
            // "Width" yields -1.
            if (dimension.Equals("width"))
                return this.crop.Width;
            else if (dimension.Equals("height"))
                return this.crop.Height;

            return -1;
        }

        /// <summary>
        /// Resets the selection to 100 screen units wide and lets the deltaY Adjust derive the
        /// height for the new ratio; with "Custom" the zero delta leaves the height as it was. A
        /// selection must exist, since crop is written directly.
        /// </summary>
        public void ResetDimensions(string ratio)
        {
            this.crop.Width = 100;
            this.ratio = ratio;
            Adjust(0.0);
        }
        
        //if no effects was being adjusted, turn on selection creation mode
        public bool EffectInitialization()
        {
            // Returns false and changes nothing while a selection is being adjusted, so a new drag
            // cannot start until ApplyEffect clears AdjustSelection.
            if (AdjustSelection == false)
            {
                MakeSelection = true;
                return true;
            }
            return false;
        }

        //trimming of the portion of the image that was selected
        private BitmapSource Crop(System.Windows.Int32Rect Dimensions, BitmapSource source)
        {
            // Stride is taken from the full source width, so each buffer row is at least as wide
            // as a row of the cut region. For example, a 1920-pixel Bgra32 source gives 1920 ×
            // 32/8 = 7680 bytes per row, and a 900-row crop needs 6,912,000 bytes. The new bitmap
            // reuses that stride and is created at 96 DPI.
            int stride = source.PixelWidth * (source.Format.BitsPerPixel / 8);
            byte[] pixels = new byte[stride * Dimensions.Height];
            
            source.CopyPixels(Dimensions, pixels, stride, 0);
            source = GenericIO.ConvertSourceToImage(BitmapSource.Create(Dimensions.Width, Dimensions.Height, 96, 96,
                source.Format, source.Palette, pixels, stride));

            return source;
        }

        //this returns the proper dimensions (on given position of slider)
        private void NormalizeDimensions()
        {
            
            // Rebuilds Width and Height of Dimensions from the screen selection: the bottom-right
            // corner is clamped to the area, scaled to image pixels, and the existing X or Y is
            // subtracted. Example: a 1920-wide screen over a 3840-wide image scales by 4, so a
            // corner at X 100 plus width 400 gives 500 × 4 = 2000, minus Dimensions.X 400, for a
            // width of 1600.
            Point secondScreen = new Point(this.initialPosition.X + this.crop.Width, this.initialPosition.Y + this.crop.Height);
            if (secondScreen.X > System.Windows.SystemParameters.PrimaryScreenWidth / 2)
                secondScreen.X = System.Windows.SystemParameters.PrimaryScreenWidth / 2;
            double width = secondScreen.X * (this.originalImageSize.Width / (System.Windows.SystemParameters.PrimaryScreenWidth / 2))
                - this.Dimensions.X;

            if (secondScreen.Y > System.Windows.SystemParameters.PrimaryScreenHeight)
                secondScreen.Y = System.Windows.SystemParameters.PrimaryScreenHeight;

            double height = 0;

            // Only "Custom" uses the vertical corner; every other ratio derives height from width,
            // for example "16:9" turns 1600 into 900 and "1:2" keeps them equal. A ratio name
            // matching none of these leaves height at 0.
            if (ratio.Equals("Original"))
                height = width * (this.originalImageSize.Height / this.originalImageSize.Width);
            if (ratio.Equals("Custom"))
                height = (int)(secondScreen.Y * (this.originalImageSize.Height / System.Windows.SystemParameters.PrimaryScreenHeight) - this.Dimensions.Y);
            if (ratio.Equals("10:21"))
                height = width * (9.0 / 21.0);
            if (ratio.Equals("4:5"))
                height = width * (5.0 / 8.0);
            if (ratio.Equals("16:9"))
                height = width * (9.0 / 16.0);
            if (ratio.Equals("3:2"))
                height = width * (3.0 / 4.0);
            if (ratio.Equals("1:2"))
                height = width;

            // The casts truncate both sizes toward zero.
            this.Dimensions = new Int32Rect(this.Dimensions.X, this.Dimensions.Y, (int)width, (int)height);
        }

        //conversion of screen or image pixel to correct one (related to changing sliders in UI)
        private double Adjust(double x, bool width, double ratio)
        {
            // Converts a screen length on one side into image pixels and sets the other side of
            // Dimensions from ratio (width over height). It returns that other side in screen
            // units for the caller to put on crop. Width example: half-screen 960 over a 3840-wide
            // image turns x 400 into 1600 px, and with Dimensions.X 400 the width is 1200. Height
            // is 1600 × 9/16 = 900, and a 1080 screen over a 2160-high image returns 450.
            if (width)
            {
                if (x > System.Windows.SystemParameters.PrimaryScreenWidth / 2 )
                    x = System.Windows.SystemParameters.PrimaryScreenWidth / 2;
                var crop = (int)( x * (this.originalImageSize.Width / (System.Windows.SystemParameters.PrimaryScreenWidth / 2)));
                this.Dimensions = new Int32Rect(this.Dimensions.X, this.Dimensions.Y, crop - this.Dimensions.X, (int)(crop * (1 / ratio)));
                return this.Dimensions.Height * (System.Windows.SystemParameters.PrimaryScreenHeight /(int)this.originalImageSize.Height);
            }
            else
            {
                // The height branch mirrors it: the length clamps to the screen height,
                // Dimensions.Width becomes the pixel height times ratio, and that width comes back
                // in half-screen units.
                if (x > System.Windows.SystemParameters.PrimaryScreenHeight)
                    x = System.Windows.SystemParameters.PrimaryScreenHeight;
                var crop = (int)( x * (this.originalImageSize.Height / System.Windows.SystemParameters.PrimaryScreenHeight));
                this.Dimensions = new Int32Rect(this.Dimensions.X, this.Dimensions.Y, (int)( crop * ratio), crop - this.Dimensions.Y);
                return this.Dimensions.Width * (System.Windows.SystemParameters.PrimaryScreenWidth / 2 / (int)this.originalImageSize.Width);
            }
        }

        /// <summary>
        /// Acts only in selection mode: stores the press point as both the corner and the
        /// reference, places Dimensions at its image-pixel equivalent with a 10 × 10 placeholder
        /// size, and starts a zero-size crop. Returns false otherwise.
        /// </summary>
        public bool MouseDown(Point startPosition)
        {
            if (MakeSelection)
            {
                this.initialPosition = startPosition;
                previosPosition = startPosition;
                // Scaling used throughout: X by image width over half the screen width, Y by image
                // height over screen height; X 240 on a 1920 screen over a 3840-wide image gives
                // 960.
                double x = this.initialPosition.X * (this.originalImageSize.Width / (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                double y = this.initialPosition.Y * (this.originalImageSize.Height / System.Windows.SystemParameters.PrimaryScreenHeight);
                this.Dimensions = new Int32Rect((int)x, (int)y, 10, 10);

                this.crop = new Rectangle()
                {
                    MinWidth = 10,
                    MinHeight = 10,
                    Width = 0,
                    Height = 0
                };
                return true;
            }
            return false;
        }

        public bool? MouseMove(Point mousePosition, ref Rectangle selectionRectangle, string ratio)
        {
            // Null means the event is ignored: not in selection mode, no selection, or the pointer
            // has not yet moved more than 10 units right of and below the start.
            if (!MakeSelection || this.crop == null)
                return null;
            this.ratio = ratio;
            Point position = mousePosition;
            if (position.X <= this.initialPosition.X + 10 ||  position.Y <= this.initialPosition.Y + 10)
                return null;

            // The width follows the pointer only while it stays inside the half-screen area, is
            // right of the start and a rectangle was passed; that rectangle object gets the same
            // width.
            if (position.X <= System.Windows.SystemParameters.PrimaryScreenWidth / 2)
            {
                if (position.X > this.initialPosition.X && selectionRectangle != null)
                {
                    this.crop.Width = position.X - this.initialPosition.X;
                    selectionRectangle.Width = this.crop.Width;
                }
            }
            // Height grows by the change since the previous event under "Custom" or is derived
            // from the new width otherwise. False comes back only when the default proportion
            // would push the bottom past the screen, and previosPosition advances either way.
            if (position.Y > initialPosition.Y)
            {
                if (!Adjust(position.Y - previosPosition.Y))
                {
                    previosPosition = position;
                    return false;
                }
            }
            previosPosition = position;
            return true;
        }

        /// <summary>
        /// Finishing a new selection switches to adjustment mode and returns true; during
        /// adjustment it returns false, and with neither mode null. Resetting the reference lets
        /// the next Adjustments seed it from the pointer.
        /// </summary>
        public bool? MouseUp(Point position)
        {
            previosPosition = new Point(0.0, 0.0);


            if (MakeSelection)
            {
                MakeSelection = false;
                AdjustSelection = true;
                previosPosition = new Point(0.0, 0.0);
                return true;
            }
            if (AdjustSelection)
                return false;

            return null;
        }

        /// <summary>
        /// Shifts the whole selection by the delta, keeping the size in Dimensions. Returns 0
        /// without moving when the new corner is not strictly positive or an edge would leave the
        /// area, and 1 otherwise. X is updated only inside the same vertical bound as Y, so an
        /// accepted step moves both axes or neither.
        /// </summary>
        private int Move(ref Point mousePosition, double change_x, double change_y)
        {
            if (this.initialPosition.X + change_x > 0 && this.initialPosition.Y+change_y > 0)
            {
                if (this.initialPosition.X + this.crop.Width + change_x <= System.Windows.SystemParameters.PrimaryScreenWidth / 2.0)
                {
                    if (isFirst)
                    {
                        if (this.initialPosition.Y + this.crop.Height + change_y <= System.Windows.SystemParameters.PrimaryScreenHeight)
                        {
                            this.initialPosition.X = this.initialPosition.X + change_x;
                            var x = this.initialPosition.X * (this.originalImageSize.Width / (System.Windows.SystemParameters.PrimaryScreenWidth / 2));

                            this.Dimensions = new Int32Rect((int)x, this.Dimensions.Y, this.Dimensions.Width, this.Dimensions.Height);
                        }
                    }
                }
                else
                {
                    return 0;
                }
                if (this.initialPosition.Y + this.crop.Height + change_y <= System.Windows.SystemParameters.PrimaryScreenHeight)
                {
                    if (isFirst)
                    {
                        this.initialPosition.Y = this.initialPosition.Y + change_y;
                        var y = this.initialPosition.Y * (this.originalImageSize.Height / System.Windows.SystemParameters.PrimaryScreenHeight);
                        this.Dimensions = new Int32Rect(this.Dimensions.X, (int)y, this.Dimensions.Width, this.Dimensions.Height);
                    }
                    else
                    {
                        isFirst = true;
                    }
                    previosPosition = mousePosition;
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns -1 when not in adjustment mode or the step is rejected, 0 or 1 from Move for a
        /// middle drag, and 4 when a side handler applied the step. The stored ratio is replaced by
        /// the argument on every call.
        /// </summary>
        public int Adjustments(Point mousePosition, string ratio, SelectedSide selectedSide)
        {
            if (AdjustSelection == false)
                return -1;
            // A (0,0) reference is the marker left by MouseUp or SetMove; replacing it with the
            // pointer makes the first delta zero instead of the pointer's whole distance from the
            // origin.
            if (Math.Abs(previosPosition.X) < 0.001)
                if (Math.Abs(previosPosition.Y) < 0.001)
                    previosPosition = mousePosition;
            this.ratio = ratio;
            Point position = mousePosition;
            double change_x = position.X - previosPosition.X;
            double change_y = position.Y - previosPosition.Y;

            // This check reads the selectedSide property, while the side checks below and
            // SideSlider use the parameter of the same name, which hides the property inside this
            // method.
            if (this.selectedSide == SelectedSide.MIDDLE)
                return Move(ref position, change_x, change_y);

            // This bound applies to the right and lower sides: the current right and bottom edges
            // plus the delta must stay within the left half and the screen height.
            if ((selectedSide == SelectedSide.RIGHT || selectedSide == SelectedSide.LOWER) && (this.initialPosition.X + this.crop.Width + change_x > System.Windows.SystemParameters.PrimaryScreenWidth / 2 || this.initialPosition.Y + this.crop.Height + change_y > System.Windows.SystemParameters.PrimaryScreenHeight))
            {
                return -1;
            }

            return SideSlider(this.ratio, ref position, change_x, change_y, selectedSide);

        }

        /// <summary>
        /// "Custom" adds deltaY; each fixed ratio multiplies width by a constant and by screen
        /// height over half the screen width, so on a 1920 × 1080 screen "3:2" turns width 400 into
        /// 400 × 3 × 1080 / 1920 = 675. "Original" and any unknown name fall through to the last
        /// formula (400 becomes 450), the only case that can return false.
        /// </summary>
        private bool Adjust(double deltaY)
        {
            if (this.ratio.Equals("Custom"))
            {
                this.crop.Height += deltaY;
                return true;
            }
            if (this.ratio.Equals("10:21"))
            {
                this.crop.Height = this.crop.Width * (9.0 * System.Windows.SystemParameters.PrimaryScreenHeight) / (10.5 * (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                return true;
            }
            if (this.ratio.Equals("4:5"))
            {
                this.crop.Height = this.crop.Width * (10.0 * System.Windows.SystemParameters.PrimaryScreenHeight) / (8.0 * (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                return true;
            }
            if (this.ratio.Equals("16:9"))
            {
                this.crop.Height = this.crop.Width * (9.0 * System.Windows.SystemParameters.PrimaryScreenHeight) / (8.0 * (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                return true;
            }
            if (this.ratio.Equals("3:2"))
            {
                this.crop.Height = this.crop.Width * (3.0 * System.Windows.SystemParameters.PrimaryScreenHeight) / (2.0 * (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                return true;
            }
            if (this.ratio.Equals("1:2"))
            {
                this.crop.Height = this.crop.Width * (1.0 * System.Windows.SystemParameters.PrimaryScreenHeight) / (0.5 * (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                return true;
            }
            this.crop.Height = this.crop.Width * System.Windows.SystemParameters.PrimaryScreenHeight / (System.Windows.SystemParameters.PrimaryScreenWidth / 2);
            if (this.crop.Height + this.initialPosition.Y > System.Windows.SystemParameters.PrimaryScreenHeight)
                return false;
            return true;
        }

        /// <summary>
        /// Dispatches to the handler for the grabbed side; NONE and MIDDLE have no handler here and
        /// give -1.
        /// </summary>
        private int SideSlider(string ratio, ref Point position, double change_x, double change_y, SelectedSide selectedSide)
        {
            switch (selectedSide)
            {
                    case SelectedSide.LOWER:
                    return LowerSlider(ratio, ref position, change_y);
                    case SelectedSide.RIGHT:
                    return RightSlider(ratio, ref position, change_x);
                    case SelectedSide.LEFT:
                    return LeftSlider(ratio, ref position, change_x);
                    case SelectedSide.UPPER:
                    return UpperSlider(ratio, ref position, change_y);
            }
            return -1;
        }

        /// <summary>
        /// Moves the top edge while the bottom stays put: the corner moves by the delta and the
        /// height shrinks by it, so dragging up grows the selection. "Custom" rejects heights under
        /// 100 units or a top above 0. "Original" also rejects a width that would pass the
        /// half-screen edge, and rescales the width to the half-screen proportion.
        /// </summary>
        private int UpperSlider(string ratio, ref Point position, double change_y)
        {
            if (ratio.Equals("Custom"))
            {
                if (this.crop.Height - change_y < 100 || this.initialPosition.Y + change_y < 0)
                    return -1;
                this.initialPosition.Y = this.initialPosition.Y + change_y;
                double y = this.initialPosition.Y * (this.originalImageSize.Height / System.Windows.SystemParameters.PrimaryScreenHeight);
                this.Dimensions = new Int32Rect(this.Dimensions.X, (int)y, this.Dimensions.Width, this.Dimensions.Height);
                this.crop.Height -= change_y;
                this.previosPosition = position;
                return 4;
            }
            if (ratio.Equals(("Original")))
            {
                if (this.initialPosition.Y + change_y < 0 || this.initialPosition.X + (this.crop.Height - change_y) * (System.Windows.SystemParameters.PrimaryScreenWidth / 2 / System.Windows.SystemParameters.PrimaryScreenHeight) > System.Windows.SystemParameters.PrimaryScreenWidth/2 )
                    return -1;
                this.initialPosition.Y = this.initialPosition.Y + change_y;
                double y = this.initialPosition.Y * (this.originalImageSize.Height / System.Windows.SystemParameters.PrimaryScreenHeight);
                this.Dimensions = new Int32Rect(this.Dimensions.X, (int)y, this.Dimensions.Width, this.Dimensions.Height);
                this.crop.Height -= change_y;
                this.crop.Width = this.crop.Height * (System.Windows.SystemParameters.PrimaryScreenWidth / 2 / System.Windows.SystemParameters.PrimaryScreenHeight);
                this.previosPosition = position;
                return 4;
            }
            // Each constant is a width-over-height factor passed to Adjust as ratio; the same
            // value is used for the ratio on every side.
            if (ratio.Equals(("10:21")))
            {
                return UpperSidePreciseAdjustment(ref position, change_y, 7.0 / 3.0);
            }
            if (ratio.Equals(("4:5")))
            {
                return UpperSidePreciseAdjustment(ref position, change_y, 8.0 / 5.0);
            }
            if (ratio.Equals(("16:9")))
            {
                return UpperSidePreciseAdjustment(ref position, change_y, 16.0 / 9.0);
            }
            if (ratio.Equals(("3:2")))
            {
                return UpperSidePreciseAdjustment(ref position, change_y, 4.0 / 3.0);
            }
            if (ratio.Equals(("1:2")))
            {
                return UpperSidePreciseAdjustment(ref position, change_y, 1.0);
            }
            return -1;
        }

        /// <summary>
        /// Same top-edge move, with the bound checked using the half-screen proportion; the width
        /// then comes from Adjust's height branch, which also rewrites Dimensions. Example: height
        /// 540 on a 1080 screen over a 2160-high image is 1080 px, so ratio 16/9 gives
        /// Dimensions.Width 1920. For a 960-wide half-screen over a 3840-wide image, Adjust returns
        /// a width of 480.
        /// </summary>
        private int UpperSidePreciseAdjustment(ref Point position, double change_y, double ratio)
        {
            if (this.initialPosition.Y + change_y < 0 || this.initialPosition.X + (this.crop.Height - change_y) * (System.Windows.SystemParameters.PrimaryScreenWidth / 2 / System.Windows.SystemParameters.PrimaryScreenHeight) > System.Windows.SystemParameters.PrimaryScreenWidth / 2)
                return -1;
            this.initialPosition.Y = this.initialPosition.Y + change_y;
            double y = this.initialPosition.Y * (this.originalImageSize.Height / System.Windows.SystemParameters.PrimaryScreenHeight);
            this.Dimensions = new Int32Rect(this.Dimensions.X, (int)y, this.Dimensions.Width, this.Dimensions.Height);
            this.crop.Height -= change_y;
            this.crop.Width = Adjust(this.crop.Height, false, ratio);
            this.previosPosition = position;
            return 4;
        }

        /// <summary>
        /// Mirror of UpperSlider on the X axis: the left edge moves while the right stays put.
        /// "Custom" enforces a 100-unit minimum width and a non-negative left edge; "Original"
        /// rejects a derived height that would pass the screen bottom.
        /// </summary>
        private int LeftSlider(string ratio, ref Point position, double change_x)
        {
            if (ratio.Equals("Custom"))
            {
                if (this.crop.Width - change_x < 100 || this.initialPosition.X + change_x < 0)
                    return -1;
                this.initialPosition.X = this.initialPosition.X + change_x;
                double x = this.initialPosition.X * (this.originalImageSize.Width / (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                this.Dimensions = new Int32Rect((int)x, this.Dimensions.Y, this.Dimensions.Width, this.Dimensions.Height);
                this.crop.Width -= change_x;
                this.previosPosition = position;
                return 4;
            }
            if (ratio.Equals(("Original")))
            {
                if (this.initialPosition.X + change_x < 0 || this.initialPosition.Y + (this.crop.Width - change_x) * (System.Windows.SystemParameters.PrimaryScreenHeight / (System.Windows.SystemParameters.PrimaryScreenWidth / 2)) > System.Windows.SystemParameters.PrimaryScreenHeight)
                    return -1;
                this.initialPosition.X = this.initialPosition.X + change_x;
                double x = this.initialPosition.X * (this.originalImageSize.Width / (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
                this.Dimensions = new Int32Rect((int)x, this.Dimensions.Y, this.Dimensions.Width, this.Dimensions.Height);
                this.crop.Width -= change_x;
                this.crop.Height = this.crop.Width * System.Windows.SystemParameters.PrimaryScreenHeight / (System.Windows.SystemParameters.PrimaryScreenWidth / 2);
                this.previosPosition = position;
                return 4;
            }
            if (ratio.Equals(("10:21")))
            {
                return LeftSidePreciseAdjustment(ref position, change_x, 7.0 / 3.0);
            }
            if (ratio.Equals(("4:5")))
            {
                return LeftSidePreciseAdjustment(ref position, change_x, 8.0 / 5.0);
            }
            if (ratio.Equals(("16:9")))
            {
                return LeftSidePreciseAdjustment(ref position, change_x, 16.0 / 9.0);
            }
            if (ratio.Equals(("3:2")))
            {
                return LeftSidePreciseAdjustment(ref position, change_x, 4.0 / 3.0);
            }
            if (ratio.Equals(("1:2")))
            {
                return LeftSidePreciseAdjustment(ref position, change_x, 1.0);
            }
            return -1;
        }

        private int LeftSidePreciseAdjustment(ref Point position, double change_x, double ratio)
        {
            if (this.initialPosition.X + change_x < 0 || this.initialPosition.Y + (this.crop.Width - change_x) * (System.Windows.SystemParameters.PrimaryScreenHeight / (System.Windows.SystemParameters.PrimaryScreenWidth / 2)) > System.Windows.SystemParameters.PrimaryScreenHeight)
                return -1;
            this.initialPosition.X = this.initialPosition.X + change_x;
            double x = this.initialPosition.X * (this.originalImageSize.Width / (System.Windows.SystemParameters.PrimaryScreenWidth / 2));
            this.Dimensions = new Int32Rect((int)x, this.Dimensions.Y, this.Dimensions.Width, this.Dimensions.Height);
            this.crop.Width -= change_x;
            // The new height comes from Adjust's width branch, which also rewrites
            // Dimensions.Width and Height.
            this.crop.Height = Adjust(this.crop.Width,true,ratio);
            this.previosPosition = position;
            return 4;
        }

        /// <summary>
        /// The corner stays and only the width changes; the half-screen bound was already checked
        /// in Adjustments, so only the 100-unit minimum is checked here.
        /// </summary>
        private int RightSlider(string ratio, ref Point position, double change_x)
        {
            if (ratio.Equals("Custom"))
            {
                if(this.crop.Width + change_x < 100)
                    return -1;
                this.crop.Width += change_x;
                this.previosPosition = position;
                return 4;
            }
            if (ratio.Equals(("Original")))
            {
                if (this.crop.Width + change_x < 100)
                    return -1;
                this.crop.Width += change_x;
                this.crop.Height = this.crop.Width * System.Windows.SystemParameters.PrimaryScreenHeight / (System.Windows.SystemParameters.PrimaryScreenWidth / 2);
                this.previosPosition = position;
                return 4;
            }
            if (ratio.Equals(("10:21")))
            {
                return RightSidePreciseAdjustment(ref position, change_x, 7.0 / 3.0);
            }
            if (ratio.Equals(("4:5")))
            {
                return RightSidePreciseAdjustment(ref position, change_x, 8.0 / 5.0);
            }
            if (ratio.Equals(("16:9")))
            {
                return RightSidePreciseAdjustment(ref position, change_x, 16.0 / 9.0);
            }
            if (ratio.Equals(("3:2")))
            {
                return RightSidePreciseAdjustment(ref position, change_x, 4.0 / 3.0);
            }
            if (ratio.Equals(("1:2")))
            {
                return RightSidePreciseAdjustment(ref position, change_x, 1.0);
            }
            return -1;
        }

        /// <summary>
        /// Same as the fixed-ratio left handler, except the corner does not move.
        /// </summary>
        private int RightSidePreciseAdjustment(ref Point position, double change_x, double ratio)
        {
            if (this.crop.Width + change_x < 100)
                return -1;
            this.crop.Width += change_x;
            this.crop.Height = Adjust(this.crop.Width, true, ratio);
            this.previosPosition = position;
            return 4;
        }

        /// <summary>
        /// The corner stays and the height changes. "Custom" requires at least 100 units;
        /// "Original" also rejects a step whose derived width alone would exceed half the screen
        /// width.
        /// </summary>
        private int LowerSlider(string ratio, ref Point position, double change_y)
        {
            if (ratio.Equals("Custom"))
            {
                if (this.crop.Height + change_y < 100)
                    return -1;
                this.crop.Height += change_y;
                this.previosPosition = position;
                return 4;
            }
            if (ratio.Equals(("Original")))
            {
                if ((this.crop.Height + change_y) * (System.Windows.SystemParameters.PrimaryScreenWidth/2 / System.Windows.SystemParameters.PrimaryScreenHeight) > System.Windows.SystemParameters.PrimaryScreenWidth/2 || this.crop.Height + change_y < 100)
                    return -1;
                this.crop.Height += change_y;
                this.crop.Width = this.crop.Height * (System.Windows.SystemParameters.PrimaryScreenWidth/2) / System.Windows.SystemParameters.PrimaryScreenHeight;
                this.previosPosition = position;
                return 4;
            }
            if (ratio.Equals(("10:21")))
            {
                // 2.333… is the decimal form of the 7/3 the other sides use for this ratio.
                return LowerSidePreciseAdjustment(ref position, change_y, 2.33333333333333333333333333333);
            }
            if (ratio.Equals(("4:5")))
            {
                return LowerSidePreciseAdjustment(ref position, change_y, 8.0 / 5.0);
            }
            if (ratio.Equals(("16:9")))
            {
                return LowerSidePreciseAdjustment(ref position, change_y, 16.0 / 9.0);
            }
            if (ratio.Equals(("3:2")))
            {
                return LowerSidePreciseAdjustment(ref position, change_y, 4.0 / 3.0);
            }
            if (ratio.Equals(("1:2")))
            {
                return LowerSidePreciseAdjustment(ref position, change_y, 1.0);
            }
            return -1;
        }

        private int LowerSidePreciseAdjustment(ref Point position, double change_y, double ratio)
        {
            if (this.crop.Height + change_y < 100)
                return -1;
            this.crop.Height += change_y;
            // The width comes from Adjust's height branch, which also rewrites Dimensions.Width
            // and Height.
            this.crop.Width = Adjust(this.crop.Height,false,ratio);
            this.previosPosition = position;
            return 4;
        }

        /// <summary>
        /// Prepares a middle drag: the (0,0) reference makes Adjustments seed it from the pointer,
        /// and clearing isFirst makes the first Move step only arm the move.
        /// </summary>
        public void SetMove()
        {
            this.previosPosition = new Point(0.0, 0.0);
            this.isFirst = false;
        }

        public void CancelSelection()
        {
            // Leaves the mode flags as they are; ApplyEffect then takes its no-selection branch
            // and resets them.
            crop = null;
        }


        //on application of crop the selection is taken, and image is cropped. Command is set into the queue of executed commands.
        //ensures that crop has correct implementation, concerning added commands
        public StereoImage ApplyEffect(StereoImage currentImage, ref IEffectSettings settings)
        {
            // State is reset before cropping, so a failed crop still drops the selection and
            // leaves adjustment mode.
            if (this.crop != null)
            {
                NormalizeDimensions();
                AdjustSelection = false;
                crop = null;
                selectedSide = SelectedSide.NONE;
                StereoImage result = new StereoImage(currentImage.ImageName,currentImage.LeftImage,currentImage.RightImage);

                // If either crop throws, nothing is returned and no history entry is written, so
                // the image stays as it was.
                try
                {
                    ParallelOptions po = new ParallelOptions();
                    // FromCurrentSynchronizationContext throws InvalidOperationException when the
                    // calling thread has no synchronization context, and Parallel.Invoke wraps
                    // task failures in AggregateException; the catch below turns either into a
                    // null result.
                    po.TaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();


                    Action[] taskList = new Action[2];

                    // Both sides are cut with the same image-pixel rectangle, so the left and
                    // right images stay aligned.
                    taskList[0] = () => { result.LeftImage = Crop(this.Dimensions, result.LeftImage); };
                    taskList[1] = () => { result.RightImage = Crop(this.Dimensions, result.RightImage); };
                    Parallel.Invoke(po, taskList);
                }
                catch (Exception)
                {
                    return null;
                }



                // The history entry is written before the callback runs, so the callback sees the
                // cropped image and final rectangle; the caller also gets the settings back
                // through ref.
                settings = new CropSettings(Dimensions);
                ServiceManager.Resolve<IEffectsHistoryService>().AppliedEffect 
                    = new AppliedEffect(result,this.EffectName,settings);
                this.applyCropActino();

                this.initialPosition = new Point(0.0, 0.0);
                return result;
            }
            else
            {
                // Without a selection nothing is cropped, history is untouched and null is
                // returned, with the flags and corner reset as on success.
                AdjustSelection = false;
                crop = null;
                selectedSide = SelectedSide.NONE;
                this.initialPosition = new Point(0.0, 0.0);
            }
            return null;
        }
    }
}
