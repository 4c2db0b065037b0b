/*
 * Decodes base64 image strings into Bitmaps and builds tinted icon drawables. Decoding strips
 * everything up to the first comma, returns null when the text is not valid base64, and tries
 * bitmap decoding at most twice. Between attempts it logs the failure and forces a full garbage
 * collection. Sampled decoding to a target size is used only when both height and width are given.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.Core.Graphics.Drawable;
using Core.Infraestrutura.Utils;
using System;

namespace App.Droid.Utils;

public static class ImageUtils
{
    public static Bitmap? ConverterBase64ToBitmap(string imageBase64, int? altura = null, int? largura = null)
    {
        byte[]? arrayDeBytes = ConverterStringBase64ParaByte(imageBase64);

        return arrayDeBytes != null
            ? ConverterByteEmBitmap(arrayDeBytes, altura, largura)
            : null;
    }

    private static byte[]? ConverterStringBase64ParaByte(string base64)
    {
        try
        {
            // IndexOf returns -1 when there is no comma, so -1 + 1 = 0 and the whole string is
            // kept. A null string or bad base64 throws, and the catch turns that into null.
            base64 = base64.Substring(base64.IndexOf(",", StringComparison.Ordinal) + 1);
            return Convert.FromBase64String(base64);
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static Bitmap? ConverterByteEmBitmap(byte[] bytes, int? height = null, int? width = null)
    {
        Bitmap? image = null;
        // If both attempts throw, image is still null and null is returned; a decode that returns
        // without throwing ends the loop at once, whatever it returned.
        var numberOfTries = 2;

        while (numberOfTries > 0)
        {
            try
            {
                image = height.HasValue && width.HasValue
                  ? BitmapHelper.decodeSampledBitmap(bytes, height.Value, width.Value)
                  : BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);

                break;
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                // Every failure is logged and followed by a full collection of all generations
                // before the next attempt.
                GC.Collect(GC.MaxGeneration);
                numberOfTries--;
            }
        }

        return image;
    }

    public static Drawable DrawableMaker(ImageView img, int idIcone, Color cor)
    {
        // Mutating keeps the tint off the shared resource state; wrapping lets the tint apply on
        // older API levels.
        var icon = DrawableCompat.Wrap(ResourcesCompat.GetDrawable(img.Context.Resources, idIcone, null)?.Mutate());

        DrawableCompat.SetTint(
            icon,
            cor);

        return icon;
    }
}
