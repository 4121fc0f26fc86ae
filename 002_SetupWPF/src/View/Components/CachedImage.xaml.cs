/*
 * Shows a picture as the background brush of a border, loaded from the ImageUrl path. Every change
 * of ImageUrl runs the property callback, which passes the new path to a process-wide cache. The
 * first request for a path loads it through BitmapImageLoader, and later requests from any
 * instance reuse the same bitmap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using SetupWPF.Base.Managers;
using Image = System.Drawing.Image;
using Brushes = System.Windows.Media.Brushes;

namespace SetupWPF.View.Components
{
    public partial class CachedImage
    {
        public static readonly DependencyProperty ImageUrlProperty = DependencyProperty.Register(
            nameof(ImageUrl), typeof(string), typeof(CachedImage), new PropertyMetadata(string.Empty, OnImageUrlChanged)
        );
        
        /// <summary>
        /// Keyed by the exact path text with the default ordinal comparer, so "a.png" and "A.png"
        /// are loaded and stored separately; entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, BitmapImage> CachedBitmapImages 
            = new Dictionary<string, BitmapImage>();
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public string ImageUrl
        {
            get => (string)GetValue(ImageUrlProperty);
            set => SetValue(ImageUrlProperty, value);
        }
        
        public CachedImage()
        {
            InitializeComponent();
        }

        private void OnImageChanged()
        {
            var path = ImageUrl;
            if (path == null)
                return;
            
            // If loading fails, the brush gets null, which clears any earlier picture.
            ImageBrush.ImageSource = GetOrCreateImage(path);
        }
        
        private static void OnImageUrlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is CachedImage image)
                image.OnImageChanged();
        }

        private static BitmapImage GetOrCreateImage(string path)
        {
            if (CachedBitmapImages.TryGetValue(path, out var cachedImage)) return cachedImage;
            
            cachedImage = GetBitmapImage(path);
            // Failed loads are not stored, so the same path is tried again the next time it is
            // assigned.
            if (cachedImage != null)
                CachedBitmapImages.Add(path, cachedImage);
            
            return cachedImage;
        }

        private static BitmapImage GetBitmapImage(string imgUri)
        {
            return new BitmapImageLoader(imgUri).Load();
        }
    }
}
