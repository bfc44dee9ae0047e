/*
 * Cycles a list of bitmaps through two Image elements on a canvas, sliding one out to the left
 * while the other slides in. Begin places the pair via ResetStory and starts a four-second
 * storyboard. Its Completed handler restyles the indicator buttons, loads the next pair and starts
 * it again, so the cycle keeps repeating. The Next and Previous storyboards do a one-second slide
 * and feed the same handler. All storyboards are built lazily and share the n_index counter, which
 * ResetStory advances and ResetPreviosuStory moves back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace GrapeCity.Bootstrapper
{
    public partial class RollImage : UserControl
    {
        /// <summary>
        /// 开始播放
        /// </summary>
        public bool isBegin = false;

        /// <summary>
        /// Position in ImageList, always used modulo its count; starting at 1 means that with three
        /// images the first ResetStory shows item 1 then item 2.
        /// </summary>
        int n_index = 1;

        /// <summary>
        /// 图片起始位置
        /// </summary>
        public int _rollNum = 0;

        /// <summary>
        /// 要更替播放的图片内容
        /// </summary>
        List<BitmapImage> _imageList = null;

        public RollImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 播放图片内容
        /// </summary>
        public List<BitmapImage> ImageList
        {
            // Holds the caller's list reference, read later by ResetStory and ResetStyle, so it
            // must be set before Begin; a null list makes ResetStory throw on Count.
            set { _imageList = value; }
            get { return _imageList; }
        }

        /// <summary>
        /// 轮播动画对象
        /// </summary>
        Storyboard _storyboard_R2L = null;

        /// <summary>
        /// 用于颜色转换
        /// </summary>
        BrushConverter brushConverter = new BrushConverter();

        /// <summary>
        /// 轮播动画对应画布
        /// </summary>
        public double RollingWidth
        {
            get
            {
                // Canvas Width property, used as the slide distance; it is NaN if the canvas has
                // no explicit Width.
                return canvas_board.Width;
            }
        }

        /// <summary>
        /// 轮播动画对应画布
        /// </summary>
        public double RollingHeight
        {
            get
            {
                return canvas_board.Height;
            }
        }

        /// <summary>
        /// 右到左的轮播动画
        /// </summary>
        public Storyboard Storyboard_R2L
        {
            get
            {
                // Built on first access only, so RollingWidth is read once and later canvas width
                // changes don't alter the key frames.
                if (_storyboard_R2L == null)
                {
                    _storyboard_R2L = new Storyboard();


                    DoubleAnimationUsingKeyFrames da1 = new DoubleAnimationUsingKeyFrames();
                    // image1 holds Canvas.Left 0 for three seconds, then slides to -width during
                    // the fourth second.
                    LinearDoubleKeyFrame keyframe1 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3)));
                    LinearDoubleKeyFrame keyframe2 = new LinearDoubleKeyFrame(-RollingWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4)));
                    da1.KeyFrames.Add(keyframe1);
                    da1.KeyFrames.Add(keyframe2);
                    _storyboard_R2L.Children.Add(da1);
                    Storyboard.SetTarget(da1, image1);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("(Canvas.Left)"));


                    DoubleAnimationUsingKeyFrames da2 = new DoubleAnimationUsingKeyFrames();
                    // image2 waits one width to the right for three seconds, then slides to 0,
                    // giving a 3 s pause and a 1 s slide per cycle.
                    LinearDoubleKeyFrame keyframe3 = new LinearDoubleKeyFrame(RollingWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(3)));
                    LinearDoubleKeyFrame keyframe4 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4)));
                    da2.KeyFrames.Add(keyframe3);
                    da2.KeyFrames.Add(keyframe4);
                    _storyboard_R2L.Children.Add(da2);
                    Storyboard.SetTarget(da2, image2);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("(Canvas.Left)"));

                    // Stop drops the animated Canvas.Left values when the run ends, so the images
                    // fall back to the local positions ResetStory sets.
                    _storyboard_R2L.FillBehavior = FillBehavior.Stop;
                    _storyboard_R2L.Completed += Storyboard_Completed;
                }
                return _storyboard_R2L;
            }
        }

        /// <summary>
        /// 下一张的轮播动画
        /// </summary>
        Storyboard _storyboard_Next = null;

        /// <summary>
        /// 下一张的轮播动画
        /// </summary>
        public Storyboard Storyboard_Next
        {
            get
            {
                if (_storyboard_Next == null)
                {
                    _storyboard_Next = new Storyboard();


                    DoubleAnimationUsingKeyFrames da1 = new DoubleAnimationUsingKeyFrames();
                    // Unlike R2L, the slide starts at time zero and takes one second.
                    LinearDoubleKeyFrame keyframe1 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
                    LinearDoubleKeyFrame keyframe2 = new LinearDoubleKeyFrame(-RollingWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
                    da1.KeyFrames.Add(keyframe1);
                    da1.KeyFrames.Add(keyframe2);
                    _storyboard_Next.Children.Add(da1);
                    Storyboard.SetTarget(da1, image1);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("(Canvas.Left)"));

                    DoubleAnimationUsingKeyFrames da2 = new DoubleAnimationUsingKeyFrames();
                    LinearDoubleKeyFrame keyframe3 = new LinearDoubleKeyFrame(RollingWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
                    LinearDoubleKeyFrame keyframe4 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
                    da2.KeyFrames.Add(keyframe3);
                    da2.KeyFrames.Add(keyframe4);
                    _storyboard_Next.Children.Add(da2);
                    Storyboard.SetTarget(da2, image2);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("(Canvas.Left)"));

                    _storyboard_Next.FillBehavior = FillBehavior.Stop;
                    _storyboard_Next.Completed += Storyboard_Completed;
                }
                return _storyboard_Next;
            }
        }

        /// <summary>
        /// 上一张轮播动画
        /// </summary>
        Storyboard _storyboard_Previous = null;

        /// <summary>
        /// 上一张轮播动画
        /// </summary>
        public Storyboard Storyboard_Previous
        {
            get
            {
                if (_storyboard_Previous == null)
                {
                    _storyboard_Previous = new Storyboard();


                    DoubleAnimationUsingKeyFrames da1 = new DoubleAnimationUsingKeyFrames();
                    LinearDoubleKeyFrame keyframe1 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
                    // Reverse direction: image1 moves right to +width while image2 enters from
                    // -width, where ResetPreviosuStory parks it.
                    LinearDoubleKeyFrame keyframe2 = new LinearDoubleKeyFrame(RollingWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
                    da1.KeyFrames.Add(keyframe1);
                    da1.KeyFrames.Add(keyframe2);
                    _storyboard_Previous.Children.Add(da1);
                    Storyboard.SetTarget(da1, image1);
                    Storyboard.SetTargetProperty(da1, new PropertyPath("(Canvas.Left)"));

                    DoubleAnimationUsingKeyFrames da2 = new DoubleAnimationUsingKeyFrames();
                    LinearDoubleKeyFrame keyframe3 = new LinearDoubleKeyFrame(-RollingWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)));
                    LinearDoubleKeyFrame keyframe4 = new LinearDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1)));
                    da2.KeyFrames.Add(keyframe3);
                    da2.KeyFrames.Add(keyframe4);
                    _storyboard_Previous.Children.Add(da2);
                    Storyboard.SetTarget(da2, image2);
                    Storyboard.SetTargetProperty(da2, new PropertyPath("(Canvas.Left)"));

                    _storyboard_Previous.FillBehavior = FillBehavior.Stop;
                    _storyboard_Previous.Completed += Storyboard_Completed;
                }
                return _storyboard_Previous;
            }
        }

        /// <summary>
        /// Shared by all three storyboards, so after any slide the four-second forward cycle
        /// resumes. ResetStyle must run first because it reads n_index before ResetStory advances
        /// it.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            ResetStyle();
            ResetStory();
            this.Storyboard_R2L.Begin();
        }

        /// <summary>
        /// 开始运行图片的动画
        /// </summary>
        public void Begin()
        {
            // Prevents a second loop: isBegin is set here and never cleared in this class, so
            // later calls do nothing.
            if (!isBegin)
            {
                isBegin = true;
                ResetStory();
                this.Storyboard_R2L.Begin();
            }
        }
        
        /// <summary>
        /// 重新设置图片的动画脚本
        /// </summary>
        void ResetStory()
        {
            // Base positions match the start values of R2L and Next: image1 at 0, image2 one width
            // to the right.
            image1.SetValue(Canvas.LeftProperty, 0.0);
            image2.SetValue(Canvas.LeftProperty, this.RollingWidth);

            if (ImageList.Count > 0)
            {
                try
                {

                    // image1 takes the current index, then n_index advances for image2. With three
                    // images and n_index 2, image1 gets item 2, image2 gets item 0, and n_index
                    // becomes 3. Each run's image2 becomes the next run's image1.
                    image1.Source = ImageList[n_index++ % ImageList.Count];
                    image2.Source = ImageList[n_index % ImageList.Count];
                }
                catch
                {
                    // On any exception both images get an empty BitmapImage.
                    image1.Source = new BitmapImage();
                    image2.Source = new BitmapImage();
                }

            }
            else
            {
                image1.Source = new BitmapImage();
                image2.Source = new BitmapImage();
            }
        }


        /// <summary>
        /// 重新设置图片的动画脚本
        /// </summary>
        void ResetPreviosuStory()
        {
            image1.SetValue(Canvas.LeftProperty, 0.0);
            // For a backward slide image2 is parked one width to the left.
            image2.SetValue(Canvas.LeftProperty, -this.RollingWidth);

            if (ImageList.Count > 0)
            {
                try
                {
                    // When n_index is 0 or 1, adding 4 keeps it at 2 or more after the two
                    // decrements, so the modulo never sees a negative value. For example, 1
                    // becomes 5, then image1 takes item 4 % count, image2 takes item 3 % count,
                    // and n_index ends at 3.
                    if (n_index < 2)
                    {
                        n_index = n_index + 4;
                    }
                    n_index--;
                    image1.Source = ImageList[n_index-- % ImageList.Count];
                    image2.Source = ImageList[n_index % ImageList.Count];


                }
                catch
                {
                    image1.Source = new BitmapImage();
                    image2.Source = new BitmapImage();
                }

            }
            else
            {
                image1.Source = new BitmapImage();
                image2.Source = new BitmapImage();
            }
        }

        /// <summary>
        /// 重置按钮样式
        /// </summary>
        void ResetStyle()
        {
            // Resets the button for n_index % count to the small light style and gives the next
            // one the larger dark style. It expects buttons named Button_0 to Button_{count-1}: a
            // missing name yields null and the Background assignment throws, and an empty list
            // makes the modulo throw DivideByZeroException.
            Button btn = (Button)this.FindName("Button_" + (n_index % _imageList.Count));
            btn.Background = (Brush)brushConverter.ConvertFromString("#D9D9D6");
            btn.Width = 6;
            btn.Height = 6;

            // This index wraps too, so with three images and n_index 2, Button_0 is highlighted.
            Button btn1 = (Button)this.FindName("Button_" + ((n_index + 1) % _imageList.Count));
            btn1.Background = (Brush)brushConverter.ConvertFromString("#53575A");
            btn1.Width = 8;
            btn1.Height = 8;

        }
    }
}
