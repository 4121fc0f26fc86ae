/*
 * Downloads an image from an absolute URI and re-encodes it through a GDI+ Bitmap into an
 * in-memory BMP. That BMP is then decoded into a WPF BitmapImage. It returns null for an invalid
 * address or any download or decode error, and logs the error.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;
using SetupWPF.Base.Logging;

namespace SetupWPF.Base.Managers
{
    public class BitmapImageLoader
    {
        private readonly Uri _address;

        public BitmapImageLoader(string uri)
        {
            // TryCreate leaves _address null for relative or malformed strings, and Load checks
            // for that.
            Uri.TryCreate(uri, UriKind.Absolute, out _address);
        }

        public BitmapImage Load()
        {
            if (_address == null)
            {
                return null;
            }

            using (var webClient = new WebClient())
            {
                try
                {
                    using var stream = webClient.OpenRead(_address);
                    using Bitmap rawImage = new Bitmap(stream);

                    using (var memory = new MemoryStream())
                    {
                        rawImage.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                        // The position is rewound so the decoder reads the BMP from its first
                        // byte.
                        memory.Position = 0;

                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memory;
                        // OnLoad decodes all pixels during EndInit, so the image stays usable
                        // after the using block disposes the memory stream.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();
                        return bitmapImage;
                    }
                }
                catch (Exception x)
                {
                    Logger.LogError($"Cannot get BitmapImage, path={_address}, Error: {x.Message}");
                    return null;
                }
            }
        }
    }
}
