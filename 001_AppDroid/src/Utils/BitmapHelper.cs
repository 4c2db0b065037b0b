/*
 * Decodes an image from a byte array or a seekable stream at reduced resolution. Each decode runs
 * in two passes. A bounds-only pass fills the original size into the options, calcularSampleSize
 * turns that size and the requested height and width into an InSampleSize, and a second pass
 * decodes the pixels with that value.
 */
#region

using Android.Graphics;
using Stream = System.IO.Stream;
using System.IO;

#endregion

namespace App.Droid.Utils
{
    public class BitmapHelper
    {
        public static Bitmap decodeSampledBitmap(byte[] dados, int altura, int largura)
        {
            var opcoes = new BitmapFactory.Options();
            opcoes.InJustDecodeBounds = true;
            BitmapFactory.DecodeByteArray(dados, 0, dados.Length, opcoes);
            opcoes.InSampleSize = calcularSampleSize(opcoes, altura, largura);
            opcoes.InJustDecodeBounds = false;

            return BitmapFactory.DecodeByteArray(dados, 0, dados.Length, opcoes);
        }

        public static int calcularSampleSize(BitmapFactory.Options opcoes, int altura, int largura)
        {
            int alturaOriginal = opcoes.OutHeight;
            int larguraOriginal = opcoes.OutWidth;
            int amostra = 1;

            if (alturaOriginal > altura || larguraOriginal > largura)
            {
                // Doubles the sample while either halved side still reaches its target. Example:
                // 1000x800 with a 200x200 target gives 2, then 4; at 4 both halves (125, 100) are
                // below 200, so 4 is returned.
                while (alturaOriginal / amostra / 2 >= altura || larguraOriginal / amostra / 2 >= largura)
                    amostra *= 2;
            }

            return amostra;
        }

        public static Bitmap decodeSampledBitmapStream(Stream dados, int altura, int largura)
        {
            var opcoes = new BitmapFactory.Options();
            opcoes.InJustDecodeBounds = true;
            // The stream is rewound before each pass because the bounds pass reads past the start.
            dados.Seek(0, SeekOrigin.Begin);
            BitmapFactory.DecodeStream(dados, null, opcoes);
            opcoes.InSampleSize = calcularSampleSize(opcoes, altura, largura);
            opcoes.InJustDecodeBounds = false;

            dados.Seek(0, SeekOrigin.Begin);
            return BitmapFactory.DecodeStream(dados, null, opcoes);
        }
    }
}
