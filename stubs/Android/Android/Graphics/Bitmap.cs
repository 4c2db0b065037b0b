// Stand-in for Android.Graphics.Bitmap / BitmapFactory (Mono.Android): an image's size and encoded bytes; BitmapFactory
// reads the width and height from PNG, JPEG, GIF, BMP and WebP headers and applies InSampleSize / InJustDecodeBounds.
using System;
using System.IO;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        Bitmap(int largura, int altura, Config config, byte[] dados)
        {
            Width = largura; Height = altura; BitmapConfig = config; Dados = dados;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Config BitmapConfig { get; }
        public Config GetConfig() => BitmapConfig;
        /// <summary>The encoded image this bitmap was decoded from (null for one created blank).</summary>
        public byte[] Dados { get; }
        public int RowBytes => Width * BytesPorPixel(BitmapConfig);
        public int ByteCount => RowBytes * Height;
        public int AllocationByteCount => ByteCount;
        public bool IsRecycled { get; private set; }
        public bool IsMutable { get; private set; }
        /// <summary>
        /// This is true for every config except RGB_565, so a decoded JPEG reports alpha here.
        /// Android answers from the decoded image and gives false for a JPEG.
        /// </summary>
        public bool HasAlpha => BitmapConfig != Config.Rgb565;
        public int Density { get; set; } = 160;

        public void Recycle() => IsRecycled = true;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            return new Bitmap(width, height, config, null) { IsMutable = true };
        }
        public static Bitmap CreateBitmap(Bitmap source) => new Bitmap(source.Width, source.Height, source.BitmapConfig, source.Dados);
        /// <summary>
        /// This ignores x and y, checks no bounds and keeps all of the source's bytes. Android
        /// copies only that region and throws when it lies outside the source.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height, source.BitmapConfig, source.Dados);
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src.BitmapConfig, src.Dados);
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, config, Dados) { IsMutable = isMutable };

        /// <summary>Writes the encoded bytes it came from (a blank bitmap has none to write).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Format and quality are ignored and the original bytes are written, so a cropped,
            // scaled or copied bitmap writes the unchanged source image. Android encodes the
            // current pixels in the format asked for.
            if (Dados == null) return false;
            stream.Write(Dados, 0, Dados.Length);
            return true;
        }

        internal static Bitmap Decodificado(int largura, int altura, byte[] dados) => new Bitmap(largura, altura, Config.Argb8888, dados);

        static int BytesPorPixel(Config c) => c == Config.Alpha8 ? 1 : c == Config.Rgb565 || c == Config.Argb4444 ? 2 : c == Config.RgbaF16 ? 8 : 4;

        public sealed class Config : Java.Lang.Object
        {
            readonly string _nome;
            Config(string nome) { _nome = nome; }
            public static Config Alpha8 { get; } = new Config("ALPHA_8");
            public static Config Rgb565 { get; } = new Config("RGB_565");
            public static Config Argb4444 { get; } = new Config("ARGB_4444");
            public static Config Argb8888 { get; } = new Config("ARGB_8888");
            public static Config RgbaF16 { get; } = new Config("RGBA_F16");
            public override string ToString() => _nome;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            readonly string _nome;
            CompressFormat(string nome) { _nome = nome; }
            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public static CompressFormat Webp { get; } = new CompressFormat("WEBP");
            public override string ToString() => _nome;
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var dados = new byte[length];
            Array.Copy(data, offset, dados, 0, length);
            return Decodificar(dados, opts);
        }
        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);
        public static Bitmap DecodeFile(string pathName, Options opts)
            => File.Exists(pathName) ? Decodificar(File.ReadAllBytes(pathName), opts) : null;
        public static Bitmap DecodeStream(Stream @is) => DecodeStream(@is, null, null);
        public static Bitmap DecodeStream(Stream @is, Rect outPadding, Options opts)
        {
            if (@is == null) return null;
            var ms = new MemoryStream();
            @is.CopyTo(ms);
            return Decodificar(ms.ToArray(), opts);
        }
        public static Bitmap DecodeResource(Resources res, int id) => DecodeResource(res, id, null);
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            var arquivo = Android.Host.Recursos.Arquivo(id);
            // There is no density scaling here, so the size from the header is kept. Android's
            // DecodeResource scales from the resource's density to the screen's.
            return arquivo == null ? null : DecodeFile(arquivo, opts);
        }

        static Bitmap Decodificar(byte[] dados, Options opts)
        {
            if (opts != null) { opts.OutWidth = -1; opts.OutHeight = -1; opts.OutMimeType = null; }
            var tamanho = Tamanho(dados, out var mime);
            if (tamanho == null) return null;
            var (largura, altura) = tamanho.Value;
            // The sample size is used as given, so 3 turns 300 px into 100. Android rounds it down
            // to a power of two, which gives 2 and 150 px.
            int amostra = Math.Max(1, opts?.InSampleSize ?? 1);
            largura = Math.Max(1, (largura + amostra - 1) / amostra);
            altura = Math.Max(1, (altura + amostra - 1) / amostra);
            if (opts != null) { opts.OutWidth = largura; opts.OutHeight = altura; opts.OutMimeType = mime; }
            if (opts != null && opts.InJustDecodeBounds) return null;
            // The result is always ARGB_8888 and never mutable, because InPreferredConfig and
            // InMutable are not read. Android honours both.
            return Bitmap.Decodificado(largura, altura, dados);
        }

        /// <summary>Width and height from the image header; null when the bytes are no image it knows.</summary>
        static (int, int)? Tamanho(byte[] d, out string mime)
        {
            mime = null;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                mime = "image/png";
                return (Be32(d, 16), Be32(d, 20));
            }
            if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
            {
                mime = "image/gif";
                return (d[6] | d[7] << 8, d[8] | d[9] << 8);
            }
            if (d.Length >= 26 && d[0] == 'B' && d[1] == 'M')
            {
                mime = "image/bmp";
                return (BitConverter.ToInt32(d, 18), Math.Abs(BitConverter.ToInt32(d, 22)));
            }
            if (d.Length >= 30 && d[0] == 'R' && d[1] == 'I' && d[2] == 'F' && d[3] == 'F' && d[8] == 'W' && d[9] == 'E' && d[10] == 'B' && d[11] == 'P')
            {
                mime = "image/webp";
                var tipo = System.Text.Encoding.ASCII.GetString(d, 12, 4);
                if (tipo == "VP8X") return (1 + (d[24] | d[25] << 8 | d[26] << 16), 1 + (d[27] | d[28] << 8 | d[29] << 16));
                if (tipo == "VP8L") { int b = BitConverter.ToInt32(d, 21); return (1 + (b & 0x3FFF), 1 + ((b >> 14) & 0x3FFF)); }
                if (tipo == "VP8 ") return ((d[26] | d[27] << 8) & 0x3FFF, (d[28] | d[29] << 8) & 0x3FFF);
                return null;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                mime = "image/jpeg";
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marcador = d[i + 1];
                    if (marcador == 0xD8 || marcador == 0x01 || (marcador >= 0xD0 && marcador <= 0xD7)) { i += 2; continue; }
                    int tam = d[i + 2] << 8 | d[i + 3];
                    if (marcador >= 0xC0 && marcador <= 0xCF && marcador != 0xC4 && marcador != 0xC8 && marcador != 0xCC)
                        return (d[i + 7] << 8 | d[i + 8], d[i + 5] << 8 | d[i + 6]);
                    i += 2 + tam;
                }
                return null;
            }
            return null;
        }

        static int Be32(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        public class Options : Java.Lang.Object
        {
            public Options() { }
            protected Options(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
            public string OutMimeType { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; }
            public bool InMutable { get; set; }
        }
    }
}
