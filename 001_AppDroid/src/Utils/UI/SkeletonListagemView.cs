/*
 * Fills the skeleton_root LinearLayout with placeholder rows sized to the screen height, and hides
 * them either at once or after a fade.
 */
using System.Reactive;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace App.Droid.Utils.UI;

public sealed class SkeletonListagemView
{
    private SkeletonListagemView(LinearLayout root)
    {
        Root = root;
    }

    public static SkeletonListagemView Make(ViewGroup parent)
    {
        return new SkeletonListagemView(
            parent.FindViewById<LinearLayout>(Resource.Id.skeleton_root)
        );
    }

    public LinearLayout Root { get; }

    public void Apresentar()
    {
        // Clearing first keeps repeated calls from stacking new rows on top of earlier ones.
        Root.RemoveAllViews();

        var context = Root.Context;
        var inflater = LayoutInflater.FromContext(context);

        var skeletonRowCount = GetSkeletonRowCount(context);

        for (var index = 0; index <= skeletonRowCount; index++)
        {
            // Rows are inflated without a parent, so the layout_ attributes on their root are
            // ignored and LinearLayout's default params apply.
            var viewGroup = (ViewGroup)inflater.Inflate(Resource.Layout.item_skeleton_list, null);

            Root.AddView(viewGroup);
        }

        // Alpha is reset because DispensarComAnimacaoAsync leaves the view at alpha 0 after its
        // fade.
        Root.Alpha = 1f;
        Root.Visibility = ViewStates.Visible;
        Root.BringToFront();
    }

    public void Dispensar()
    {
        Root.Visibility = ViewStates.Gone;
        Root.RemoveAllViews();
    }

    public async Task DispensarComAnimacaoAsync()
    {
        var taskSource = new TaskCompletionSource<Unit>();

        Root.Animate()
            .Alpha(0f)
            .SetDuration(100)
            .WithEndAction(new Runnable(() =>
            {
                Dispensar();
                taskSource.SetResult(Unit.Default);
            })
        );

        await taskSource.Task;
    }

    /// <summary>
    /// Divides the screen height by skeleton_min_height and rounds down. For example, a 1920 px
    /// screen with a 200 px minimum gives 9.6, so 9.
    /// </summary>
    private int GetSkeletonRowCount(Context context)
    {
        decimal deviceHeight = GetDeviceHeight(context);
        
        // Parâmetro referente a altura do skeletonRowCount.
        decimal minSkeletonHeight = (decimal)context.Resources.GetDimension(Resource.Dimension.skeleton_min_height);

        return (int)System.Math.Floor(deviceHeight / minSkeletonHeight);
    }

    private int GetDeviceHeight(Context context)
    {
        // Uses the whole display height from DisplayMetrics, not the measured height of the
        // container.
        return context.Resources!.DisplayMetrics!.HeightPixels;
    }
}
