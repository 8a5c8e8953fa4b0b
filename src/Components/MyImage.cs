/*
 * Produces a recoloured and rotated copy of an image as a new ImageSource. Generate loads the
 * source into an Android Bitmap through GetBitmapAsync, which picks a loader by source type in
 * GetHandler. It then draws the bitmap onto a blank bitmap of the same size through an optional
 * tint filter and rotation, and encodes the result as PNG in memory. The loaded and drawn bitmaps
 * are disposed on return; only the memory stream outlives the call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BririTro.Components
{

    public class MyImage
    {
        /// <summary>
        /// Throws FileNotFoundException when no bitmap could be loaded.
        /// </summary>
        public async Task<ImageSource> Generate(ImageSource imageSource, float? rotation, Xamarin.Forms.Color? tintColor, Size size)
        {
            using (Bitmap bitmap = await GetBitmapAsync(imageSource).ConfigureAwait(false))
            {
                if (bitmap == null)
                {
                    throw new System.IO.FileNotFoundException("invalid imageSource");
                }

                using (Bitmap copy = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, bitmap.GetConfig()))
                {
                    using (Canvas canvas = new Canvas(copy))
                    {
                        using (Paint paint = new Paint())
                        {
                            // We got a tint color, lets deal with it.
                            if (tintColor.HasValue)
                            {
                                // The tint is both the multiplier and the additive term, so each
                                // channel becomes source times tint plus tint, clamped; e.g. a
                                // pure red tint turns every pixel's red to 255 and green and blue
                                // to 0, leaving alpha unchanged.
                                paint.SetColorFilter(new LightingColorFilter(tintColor.Value.ToAndroid(), tintColor.Value.ToAndroid()));
                            }

                            // Got some rotation yay!!
                            if (rotation.HasValue)
                            {
                                // Rotates in degrees about the bitmap's centre before drawing;
                                // since the copy keeps the original width and height, corners
                                // rotated outside it are cut off.
                                canvas.Rotate(rotation.Value, bitmap.Width / 2f, bitmap.Height / 2f);
                            }

                            // Draw the bitmap along with our tint.
                            canvas.DrawBitmap(bitmap, new Matrix(), paint);

                            // Not disposed here, because the returned ImageSource reads it after
                            // this method has returned.
                            var ms = new MemoryStream();
                            // PNG is lossless, so the quality argument of 0 does not lower
                            // quality.
                            copy.Compress(Bitmap.CompressFormat.Png, 0, ms);

                            // Give back the modified bitmap.
                            return ImageSource.FromStream(() =>
                            {
                                // Rewinds on every call of the factory, so each load reads the PNG
                                // from its start; each call returns the same stream instance.
                                ms.Position = 0;
                                return ms;
                            });
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets appropriate IImageSourceHandler for given source.
        /// </summary>
        /// <param name="source">ImageSource for which we want to get IImagesourceHandler</param>
        /// <returns></returns>
        public static IImageSourceHandler GetHandler(ImageSource source)
        {
            // Any ImageSource other than the three types below gets null.
            IImageSourceHandler returnValue = null;
            if (source is UriImageSource)
            {
                returnValue = new ImageLoaderSourceHandler();
            }
            else if (source is FileImageSource)
            {
                returnValue = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                returnValue = new StreamImagesourceHandler();
            }
            return returnValue;
        }


        /// <summary>
        /// Converts given ImageSource to Bitmap
        /// </summary>
        /// <param name="source">The source of the image</param>
        /// <returns></returns>
        public static async Task<Bitmap> GetBitmapAsync(ImageSource source)
        {
            IImageSourceHandler handler = GetHandler(source);
            // Loads with the application context, so no activity is needed.
            return await handler.LoadImageAsync(source, global::Android.App.Application.Context).ConfigureAwait(false);
        }

    }
}
