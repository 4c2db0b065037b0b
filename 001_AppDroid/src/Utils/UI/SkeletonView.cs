/*
 * Shows or hides an existing skeleton_root placeholder group, optionally with a fade-out that the
 * caller can await.
 */
using System.Reactive;
using Android.Views;

namespace App.Droid.Utils.UI;

public sealed class SkeletonView
{
    private SkeletonView(ViewGroup root)
    {
        Root = root;
    }

    public ViewGroup Root { get; }

    public static SkeletonView Make(ViewGroup parent)
    {
        return new SkeletonView(
            parent.FindViewById<ViewGroup>(Resource.Id.skeleton_root)
        );
    }
    
    public void Apresentar()
    {
        Root.Visibility = ViewStates.Visible;
        // BringToFront draws the skeleton above its siblings in the parent.
        Root.BringToFront();
    }

    public void Dispensar()
    {
        Root.Visibility = ViewStates.Gone;
    }
    
    /// <summary>
    /// Fades to alpha 0 over 100 ms, then hides. Alpha is reset to 1 once hidden, so Apresentar afterwards shows
    /// an opaque view.
    /// </summary>
    public async Task DispensarComAnimacaoAsync()
    {
        // The returned task completes only when the end action runs, which Android does when the
        // animation finishes rather than when it is cancelled.
        var taskSource = new TaskCompletionSource<Unit>();

        Root.Animate()
            .Alpha(0f)
            .SetDuration(100)
            .WithEndAction(
                new Java.Lang.Runnable(
                    delegate { Root.Visibility = ViewStates.Gone; Root.Alpha = 1f; taskSource.SetResult(Unit.Default); }
                )
            );

        await taskSource.Task;
    }
}
