/*
 * Shows two images side by side and keeps them zoomed and panned in lockstep. Each image's
 * RenderTransform is a TransformGroup holding a ScaleTransform and then a TranslateTransform, and
 * zoom, pan and reset write the same values to both pairs. The wheel handler steps the scale by
 * 0.05 between 1 and about 5.7. A left-button drag pans only while zoomed in, and offsets are kept
 * within half the left image's overflow. ComputeRealDimensions turns the visible area into a pixel
 * rectangle of LeftImage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MPO_Editor.Utils.UserControls
{
    /// <summary>
    ///     ZoomableImageView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ZoomableImageView
    {
        /// <summary>
        /// Mirrors the left ScaleTransform's ScaleX and is what the cap, drag arming, pan bounds
        /// and rectangle maths read.
        /// </summary>
        private double _scale;
        private Point _imageClickedPoint, _oriOffset;
        private bool _mouseDown;
        private double _translateTemp;
        private readonly double _maxZoom;
        private readonly TranslateTransform _translateTransform, _translateTransform2;
        private readonly ScaleTransform _scaleTransform, _scaleTransform2;
        public ZoomableImageView()
        {
            InitializeComponent();
            _mouseDown = false;
            _scale = 1;
            _maxZoom = 5.7;
            // The casts depend on child order, with the scale at index 0 and the translate at
            // index 1; any other order leaves these fields null.
            _translateTransform = (leftImageControl.RenderTransform as TransformGroup).Children[1] as TranslateTransform;
            _translateTransform2 = (rightImageControl.RenderTransform as TransformGroup).Children[1] as TranslateTransform;
            _scaleTransform = (leftImageControl.RenderTransform as TransformGroup).Children[0] as ScaleTransform;
            _scaleTransform2 = (rightImageControl.RenderTransform as TransformGroup).Children[0] as ScaleTransform;
        }

        public ImageSource LeftImage
        {
            set { leftImageControl.Source = value; }
            get { return leftImageControl.Source; }
        }

        public ImageSource RightImage
        {
            set { rightImageControl.Source = value; }
            get { return rightImageControl.Source; }
        }

        private void _ZoomOC(int delta)
        {
            _ZoomCalc(_scaleTransform, delta);
            _ZoomCalc(_scaleTransform2, delta);
            // _scale changes only after both calls, so both _ZoomCalc runs test the cap against
            // the same pre-zoom scale and the two images stay identical.
            _scale = _scaleTransform.ScaleX;
        }

        public void Reset()
        {
            _translateTransform.X = 0;
            _translateTransform.Y = 0;
            _translateTransform2.X = 0;
            _translateTransform2.Y = 0;
            _scaleTransform.ScaleX = 1;
            _scaleTransform.ScaleY = 1;
            _scaleTransform2.ScaleX = 1;
            _scaleTransform2.ScaleY = 1;
            // Putting _scale back to 1 also disarms dragging until the next zoom in.
            _scale = 1;
        }

        public void ChangeWidth(int width)
        {
            leftImageControl.Width = width;
            rightImageControl.Width = width;
        }

        public void ChangeHeight(int height)
        {
            leftImageControl.Height = height;
            rightImageControl.Height = height;
        }

        private void _ZoomCalc(ScaleTransform scale, int delta)
        {
            // A positive wheel Delta makes d = -0.05 and shrinks the scale; a negative Delta
            // enlarges it.
            double d = 0.05;
            if (delta > 0)
                d *= -1;

            if (_scale + d > _maxZoom)
                return;

            // Keeps the scale at 1 or above. From 1.0 a step of -0.05 gives 0.95 and is refused,
            // while 1.05 can still go to 1.0.
            if (scale.ScaleX + d < 0.999 || scale.ScaleY + d <= 0.999)
                return;

            scale.ScaleX += d;
            scale.ScaleY += d;

            if (d < 0)
            {
                // After shrinking, the offset is pulled back to the new limit of half the
                // overflow. At width 800 and scale 1.5 the limit is 400*1.5-400 = 200, so X = -250
                // gives x = 50 and both images move to -200.
                double x = Math.Abs(_translateTransform.X)
                           - (leftImageControl.ActualWidth / 2 * scale.ScaleX - leftImageControl.ActualWidth / 2);
                if (x > 0)
                {
                    if (_translateTransform.X >= 0)
                    {
                        _translateTransform.X -= x;
                        _translateTransform2.X -= x;
                    }
                    else
                    {
                        _translateTransform.X += x;
                        _translateTransform2.X += x;
                    }
                }

                // Same clamp for Y; ScaleX serves as the factor because both axes are changed
                // together.
                double y = Math.Abs(_translateTransform.Y)
                           - (leftImageControl.ActualHeight / 2 * scale.ScaleX - leftImageControl.ActualHeight / 2);
                if (y > 0)
                {
                    if (_translateTransform.Y >= 0)
                    {
                        _translateTransform.Y -= y;
                        _translateTransform2.Y -= y;
                    }
                    else
                    {
                        _translateTransform.Y += y;
                        _translateTransform2.Y += y;
                    }
                }
            }
        }

        /// <summary>
        ///     이미지에서 마우스 휠 조작시 발생하는 이벤트 핸들러입니다.
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e">이벤트 인수</param>
        private void ImageBox_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            _ZoomOC(e.Delta);
        }

        /// <summary>
        ///     마우스 왼쪽 버튼을 누른 상태에서 발생하는 이벤트 핸들러입니다.
        /// </summary>
        /// <param name="sender">이벤트 발생 개체</param>
        /// <param name="e">이벤트 인수</param>
        private void ImageBox_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging is armed only when zoomed past 1.01, but the anchor point and offset are
            // recorded either way.
            if (_scale > 1.01)
                _mouseDown = true;
            _imageClickedPoint = e.GetPosition(leftImageControl);
            _oriOffset = new Point(_translateTransform.X, _translateTransform.Y);
        }

        private void ImageBox_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || !_mouseDown)
                return;

            // The new offset is the anchor offset plus the mouse movement. An axis that would pass
            // plus or minus half the overflow keeps its previous value instead of being clamped.
            _translateTemp = _oriOffset.X - (_imageClickedPoint.X - e.GetPosition(leftImageControl).X);
            if (Math.Abs(_translateTemp) <=
                leftImageControl.ActualWidth / 2 * _scale - leftImageControl.ActualWidth / 2)
            {
                _translateTransform.X = _translateTemp;
                _translateTransform2.X = _translateTemp;
            }

            _translateTemp = _oriOffset.Y - (_imageClickedPoint.Y - e.GetPosition(leftImageControl).Y);
            if (Math.Abs(_translateTemp) <=
                leftImageControl.ActualHeight / 2 * _scale - leftImageControl.ActualHeight / 2)
            {
                _translateTransform.Y = _translateTemp;
                _translateTransform2.Y = _translateTemp;
            }
        }

        private void ImageBox_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _mouseDown = false;
        }

        private Int32Rect _CalcRectTry()
        {
            // Returns a default Int32Rect when either image is missing.
            if (LeftImage == null || RightImage == null)
                return new Int32Rect();

            // Values are in display units. X is 0 at the rightmost pan (offset at +limit) and
            // twice the limit at the leftmost, and Width is the visible span; width 800, scale 2
            // and offset 0 give X 400 and Width 400.
            var returnValue = new Int32Rect
            {
                X = Convert.ToInt32(leftImageControl.ActualWidth / 2 * _scale - leftImageControl.ActualWidth / 2 -
                                    _translateTransform.X),
                Y = Convert.ToInt32(leftImageControl.ActualHeight / 2 * _scale - leftImageControl.ActualHeight / 2 -
                                    _translateTransform.Y),
                Width = Convert.ToInt32(leftImageControl.ActualWidth / _scale),
                Height = Convert.ToInt32(leftImageControl.ActualHeight / _scale)
            };

            return returnValue;
        }

        /// <summary>
        /// Maps the visible area to source pixels through the size the image is shown at (the
        /// picture fitted into its half of the window). LeftImage must be a BitmapSource. X and Y
        /// are also divided by _scale to undo their zoomed units. For a 1920-pixel image shown
        /// 960 wide at scale 2, the X factor is 1 and the Width factor is 2.
        /// </summary>
        public Int32Rect ComputeRealDimensions()
        {
            // If the left image has no layout yet (ActualWidth 0), the factors below become
            // infinite or NaN and Convert.ToInt32 throws OverflowException.
            Int32Rect tempRect = _CalcRectTry();
            var returnRect = new Int32Rect();

            // Continuing with width 800 at scale 2 and a 1920-pixel image: X is 400 * 1920/1600 =
            // 480 and Width is 400 * 1920/800 = 960, the middle half of the columns.
            returnRect.X = Convert.ToInt32(tempRect.X *
                                           (((BitmapSource)LeftImage).PixelWidth /
                                            (leftImageControl.ActualWidth * _scale)));
            returnRect.Width = Convert.ToInt32(tempRect.Width *
                                               (((BitmapSource)LeftImage).PixelWidth /
                                                leftImageControl.ActualWidth));
            returnRect.Y = Convert.ToInt32(tempRect.Y *
                                           (((BitmapSource)LeftImage).PixelHeight /
                                            (leftImageControl.ActualHeight * _scale)));
            returnRect.Height = Convert.ToInt32(tempRect.Height *
                                                (((BitmapSource)LeftImage).PixelHeight /
                                                 leftImageControl.ActualHeight));

            return returnRect;
        }
    }
}
