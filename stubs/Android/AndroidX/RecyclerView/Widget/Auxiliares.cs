// Stand-in for the small RecyclerView helpers (androidx.recyclerview): DefaultItemAnimator, DividerItemDecoration,
// SnapHelper / PagerSnapHelper / LinearSnapHelper (attach to a RecyclerView as its fling listener).
using Android.Content;
using Android.Graphics.Drawables;

namespace AndroidX.RecyclerView.Widget
{
    public class SimpleItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    public class DefaultItemAnimator : SimpleItemAnimator
    {
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = LinearLayoutManager.Horizontal;
        public const int Vertical = LinearLayoutManager.Vertical;

        /// <summary>
        /// Nothing is drawn here; the library draws the theme's list divider between items.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation) { Orientation = orientation; }

        public int Orientation { get; set; }
        public Drawable Drawable { get; private set; }

        public void SetOrientation(int orientation) => Orientation = orientation;
        public void SetDrawable(Drawable drawable) => Drawable = drawable;
    }

    public abstract class SnapHelper : RecyclerView.OnFlingListener
    {
        protected RecyclerView RecyclerView { get; private set; }

        public virtual void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (RecyclerView == recyclerView) return;
            RecyclerView?.SetOnFlingListener(null);
            RecyclerView = recyclerView;
            RecyclerView?.SetOnFlingListener(this);
        }

        /// <summary>A fling moves to the next (or previous) item and settles there.</summary>
        public override bool OnFling(int velocityX, int velocityY)
        {
            var gerenciador = RecyclerView?.GetLayoutManager() as LinearLayoutManager;
            if (gerenciador == null) return false;
            int atual = gerenciador.FindFirstVisibleItemPosition();
            int veloc = gerenciador.Orientation == LinearLayoutManager.Horizontal ? velocityX : velocityY;
            int alvo = System.Math.Max(0, System.Math.Min(gerenciador.ItemCount - 1, atual + (veloc > 0 ? 1 : veloc < 0 ? -1 : 0)));
            RecyclerView.SmoothScrollToPosition(alvo);
            return true;
        }
    }

    public class LinearSnapHelper : SnapHelper { }

    public class PagerSnapHelper : SnapHelper { }
}
