/*
 * Loads an image file into a frozen WPF ImageSource. GetImageSource reads the file's bytes through
 * GetImageBytes and tries the WPF decoder in GetBitmapImage. Only if that throws does it fall back
 * to GetBitmapSource, which decodes through System.Drawing and copies the result across a GDI
 * bitmap handle. A missing path or a failed read leaves the buffer null, and GetBitmapImage then
 * returns a BitmapImage that was never initialized rather than null.
 */
using System;

namespace VideoEditor.Bll
{
    public static class ImageSourceUtil
    {
        public static System.Windows.Media.ImageSource GetImageSource(string imgPath)
        {
            byte[] imgBuffer = null;
            if (!string.IsNullOrEmpty(imgPath) && System.IO.File.Exists(imgPath))
            {
                imgBuffer = GetImageBytes(imgPath);
            }
            System.Windows.Media.Imaging.BitmapSource result = null;
            try
            {
                result = GetBitmapImage(imgBuffer);
            }
            catch (Exception)
            {
                result = GetBitmapSource(imgBuffer);
            }
            return result;
        }
        private static byte[] GetImageBytes(string filePath)
        {
            byte[] result = null;
            try
            {
                // Read errors are written to the console and turn into a null result instead of an
                // exception.
                result = System.IO.File.ReadAllBytes(filePath);
            }
            catch (Exception exception)
            {
                Console.WriteLine(">> 获取图片数据失败."+exception.Message);
            }
            return result;
        }
        private static System.Windows.Media.Imaging.BitmapSource GetBitmapImage(byte[] imgBuffer)
        {
            var ret = new System.Windows.Media.Imaging.BitmapImage();
            if (imgBuffer != null && imgBuffer.Length != 0)
            {
                ret.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image no longer needs the
                // MemoryStream afterwards, and decoding errors surface here and send
                // GetImageSource to the fallback.
                ret.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                ret.StreamSource = new System.IO.MemoryStream(imgBuffer);
                ret.EndInit();
                // Freezing makes the bitmap read-only so it can be used from threads other than
                // the one that created it.
                ret.Freeze();
            }
            return ret;
        }
        private static System.Windows.Media.Imaging.BitmapSource GetBitmapSource(byte[] buffer)
        {
            System.Windows.Media.Imaging.BitmapSource result;
            if (buffer == null || buffer.Length == 0)
            {
                result = null;
            }
            else
            {
                using (var memoryStream = new System.IO.MemoryStream(buffer))
                {
                    using (var bitmap = new System.Drawing.Bitmap(memoryStream))
                    {
                        // GetHbitmap creates a GDI bitmap handle, released once the copy is made.
                        var hBitmap = bitmap.GetHbitmap();
                        try
                        {
                            // An empty rect and default size options copy the whole bitmap at its
                            // own size.
                            result = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        }
                        finally
                        {
                            DeleteObject(hBitmap);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Releases GDI objects such as the handle from GetHbitmap, which the garbage collector
        /// does not free.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(System.IntPtr hObject);
    }
}
