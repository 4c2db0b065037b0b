// Stand-in for Bumptech.Glide.Load.Engine.DiskCacheStrategy (Glide): which loaded data is kept on disk.
namespace Bumptech.Glide.Load.Engine
{
    public abstract class DiskCacheStrategy : Java.Lang.Object
    {
        public static DiskCacheStrategy All { get; } = new Estrategia("ALL");
        public static DiskCacheStrategy None { get; } = new Estrategia("NONE");
        public static DiskCacheStrategy Data { get; } = new Estrategia("DATA");
        public static DiskCacheStrategy Resource { get; } = new Estrategia("RESOURCE");
        public static DiskCacheStrategy Automatic { get; } = new Estrategia("AUTOMATIC");

        /// <summary>
        /// Each strategy here only carries its name; unlike Glide's, it decides nothing about what
        /// is kept on disk.
        /// </summary>
        sealed class Estrategia : DiskCacheStrategy
        {
            readonly string nome;
            public Estrategia(string nome) { this.nome = nome; }
            public override string ToString() => nome;
        }
    }
}
