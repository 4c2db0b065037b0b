// Stand-in for Bumptech.Glide.Request.RequestOptions (Glide): how an image is loaded (scaling, disk cache,
// placeholder and error images); options applied later override earlier ones.
using Bumptech.Glide.Load.Engine;

namespace Bumptech.Glide.Request
{
    public class RequestOptions : Java.Lang.Object
    {
        public string Escala { get; private set; }
        public DiskCacheStrategy Cache { get; private set; }
        public int PlaceholderId { get; private set; }
        public int ErrorId { get; private set; }

        public RequestOptions FitCenter() { Escala = "fitCenter"; return this; }
        public RequestOptions CenterCrop() { Escala = "centerCrop"; return this; }
        public RequestOptions CenterInside() { Escala = "centerInside"; return this; }
        public RequestOptions Placeholder(int resourceId) { PlaceholderId = resourceId; return this; }
        public RequestOptions Error(int resourceId) { ErrorId = resourceId; return this; }
        public RequestOptions InvokeDiskCacheStrategy(DiskCacheStrategy strategy) { Cache = strategy; return this; }

        public static RequestOptions DiskCacheStrategyOf(DiskCacheStrategy strategy) => new RequestOptions().InvokeDiskCacheStrategy(strategy);
        public static RequestOptions FitCenterTransform() => new RequestOptions().FitCenter();

        /// <summary>
        /// A later Placeholder(0) or Error(0) does not override an earlier id here, whereas Glide
        /// applies any option set explicitly on the later options, zero included.
        /// </summary>
        internal RequestOptions Juntar(RequestOptions outras)
        {
            var r = new RequestOptions
            {
                Escala = outras.Escala ?? Escala,
                Cache = outras.Cache ?? Cache,
                PlaceholderId = outras.PlaceholderId != 0 ? outras.PlaceholderId : PlaceholderId,
                ErrorId = outras.ErrorId != 0 ? outras.ErrorId : ErrorId
            };
            return r;
        }
    }
}
