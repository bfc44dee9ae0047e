/*
 * Wraps Win32 calls for the installer's WPF windows: it fetches the system shield stock icon as a
 * WPF image, can turn that image gray for a disabled look, and can strip the system menu from a
 * window. GetDisabledShieldImage builds on GetShieldImage, and the icon handle obtained from the
 * shell is destroyed after conversion whether or not conversion succeeds.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DortaLioApplication = GrapeCity.Bootstrapper.GCBootstrapperApplication;
namespace GrapeCity.Bootstrapper
{   
    internal static class NativeMethods
    {
        
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000; // Close button
        private const UInt32 SHGSI_ICON = 0x000000100;
        private const UInt32 SHGSI_SMALLICON = 0x000000001;
        private const uint SIID_SHIELD = 77;

        /// <summary>
        /// Layout must match the native structure, with sequential fields, Unicode strings and a
        /// fixed 260-character path buffer, because the shell fills it in by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHSTOCKICONINFO         
        {             
            public int cbSize;             
            public IntPtr hIcon;             
            public int iSysImageIndex;             
            public int iIcon;             
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }

        [DllImport("user32.dll")]        
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll")]        
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("shell32.dll", SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern void SHGetStockIconInfo(uint siid, uint uFlags, ref SHSTOCKICONINFO sii);

        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool DestroyIcon(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

        /// <summary>
        /// Returns null when no shield is available, and returns the icon unchanged unless its
        /// pixels are Bgra32, since the loop relies on four bytes per pixel in blue, green, red,
        /// alpha order.
        /// </summary>
        public static ImageSource GetDisabledShieldImage()
        {
            var icon = NativeMethods.GetShieldImage();
            if (icon == null)
                return null;

            var iconAsBitmapSource = icon as BitmapSource;
            if (iconAsBitmapSource.Format == PixelFormats.Bgra32)
            {
                // Rows are packed with stride PixelWidth * 4, e.g. a 16 by 16 icon needs 1024
                // bytes.
                var pixels = new byte[iconAsBitmapSource.PixelHeight * iconAsBitmapSource.PixelWidth * 4];
                var desaturatedPixels = new byte[pixels.Length];
                iconAsBitmapSource.CopyPixels(pixels, iconAsBitmapSource.PixelWidth * 4, 0);
                // i starts at 3 so it lands on each alpha byte; the three bytes before it are
                // blue, green and red.
                for (int i = 3; i < pixels.Length; i += 4)
                {
                    // Gray is the plain average of the three channels, e.g. 30, 60 and 90 sum to
                    // 180 and give 60; the largest sum, 765, gives 255, so the byte casts cannot
                    // overflow.
                    var gray = pixels[i - 3] + pixels[i - 2] + pixels[i - 1];
                    if (gray != 0)
                        gray /= 3;

                    // Alpha is copied unchanged so transparent parts of the icon stay transparent.
                    desaturatedPixels[i] = pixels[i];
                    desaturatedPixels[i - 3] = (byte)gray;
                    desaturatedPixels[i - 2] = (byte)gray;
                    desaturatedPixels[i - 1] = (byte)gray;
                }

                // The new bitmap has the source's size and stride and is created at 96 DPI.
                return BitmapSource.Create(iconAsBitmapSource.PixelWidth, iconAsBitmapSource.PixelHeight, 96, 96, PixelFormats.Bgra32,
                                            null, desaturatedPixels, iconAsBitmapSource.PixelWidth * 4);
            }

            return icon;
        }

        /// <summary>
        /// Get Shield Image.
        /// </summary>
        /// <returns>Shield image.</returns> 
        public static ImageSource GetShieldImage()
        {
            DortaLioApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Enter:NativeMethods.GetShieldImage()");
            // A major OS version below 6 returns null without calling the shell.
            if (Environment.OSVersion.Version.Major < 6)
                return null;

            var info = new SHSTOCKICONINFO();
            // cbSize must hold the structure's marshaled size before the call.
            info.cbSize = Marshal.SizeOf(info);

            // The flags ask for an icon handle at the small icon size.
            SHGetStockIconInfo(SIID_SHIELD, SHGSI_SMALLICON | SHGSI_ICON, ref info);
            DortaLioApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Check1:NativeMethods.GetShieldImage():" + info.hIcon);
            if (info.hIcon == IntPtr.Zero)
                return null;

            ImageSource image = null;
            try
            {
                image = Imaging.CreateBitmapSourceFromHIcon(info.hIcon,
                    System.Windows.Int32Rect.Empty,
                    null);
            }
            finally
            {
                // Destroyed in finally so the handle is released even if conversion throws.
                NativeMethods.DestroyIcon(info.hIcon);

            }
            DortaLioApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Check2:NativeMethods.GetShieldImage():" + image);
            return image;
        }
    

        /// <summary>
        /// Disables the system menu on a window.
        /// </summary>
        /// <param name="window">The window with the system menu to disable.</param>
        internal static void DisableButtons(this Window window)
        {
            // The handle is zero until the native window has been created, so the style change
            // needs a window that already has one.
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            int oldValue = GetWindowLong(hwnd, GWL_STYLE);
            // Clears only the WS_SYSMENU bit and keeps the other style bits, which removes the
            // system menu and with it the caption's close button.
            SetWindowLong(hwnd, GWL_STYLE, oldValue & ~WS_SYSMENU);
        }
    }
}
