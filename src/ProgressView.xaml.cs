/*
 * Sets up the installer's progress screen. It binds the screen to the bootstrapper's shared view
 * model, then loads a fixed number of numbered step images from embedded resources and starts the
 * rolling image control. Startup problems are logged, not thrown.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// ProgressView.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressView : UserControl
    {
        /// <summary>
        /// Number of step images tried; the resources are numbered from 1 up to this value.
        /// </summary>
        private int imageCount = 5;

        public ProgressView()
        {
            GCBootstrapperApplication.AddLog(LogLevel.Debug, "Enter:ProgressView.ctor");
            try
            {
                GCBootstrapperApplication.AddLog(LogLevel.Debug, "Check:ProgressView.ctor.InitializeComponent");
                InitializeComponent();

                GCBootstrapperApplication.AddLog(LogLevel.Debug, "Check:ProgressView.ctor.SetDataContext");
                // The shared view model lets bindings on this screen read the same state the rest
                // of the bootstrapper updates.
                DataContext = GCBootstrapperApplication.ViewModel;
            }
            catch (Exception ex)
            {
                // Startup errors are logged and swallowed, so the constructor still reaches
                // InitRollImage.
                GCBootstrapperApplication.AddLog(LogLevel.Error, "Error:ProgressView.ctor:" + ex.Message);
                if (ex.InnerException != null)
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Error, "Error:ProgressView.ctor:" + ex.InnerException.Message);
                }
            }

            InitRollImage();
        }

        private void InitRollImage()
        {
            List<BitmapImage> imageList = new List<BitmapImage>();
            for (int i = 0; i < imageCount; i++)
            {
                Uri uri = null;
                try
                {
                    // The index is shifted by one, so i = 0 loads step1.jpg and i = 4 loads
                    // step5.jpg.
                    uri = new Uri(string.Format("pack://application:,,,/GrapeCity.Bootstrapper;component/Resources/step{0}.jpg", i + 1), UriKind.RelativeOrAbsolute);
                    if (uri != null)
                    {
                        // Any exception while building the URI or image is swallowed, so the list
                        // may hold fewer than imageCount images.
                        imageList.Add(new BitmapImage(uri));
                    }
                }
                catch
                {
                    // do nothing
                }
            }
            // The list is assigned before Begin, so the roll starts with whatever images loaded.
            rollImg.ImageList = imageList;
            rollImg.Begin();
        }
    }
}
