/*
 * Grid layout manager for the product catalogue that logs and swallows exceptions thrown while
 * laying out children instead of letting them propagate. It also turns off predictive item
 * animations.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using Core.Infraestrutura.Utils;

namespace App.Droid.Produtos
{
    /// <summary>
    /// Grid layout manager that swallows exceptions thrown
    /// while laying out children.
    /// </summary>
    internal class GridLayoutManagerQueAguentaBugDoAndroidEmDevicesSamsung : GridLayoutManager
    {
        private readonly RecyclerView _recycleView;

        public GridLayoutManagerQueAguentaBugDoAndroidEmDevicesSamsung(CatalogoProdutos catalogoProdutos, int numeroDeColunasDeProdutos, RecyclerView recycleView) : base(catalogoProdutos, numeroDeColunasDeProdutos)
        {
            _recycleView = recycleView;
        }

        public GridLayoutManagerQueAguentaBugDoAndroidEmDevicesSamsung(Context context, int spanCount) : base(context, spanCount)
        {
        }

        /// <summary>
        /// Returning false means RecyclerView runs no pre-layout pass for predictive animations.
        /// </summary>
        public override bool SupportsPredictiveItemAnimations() => false;

        /// <summary>
        /// If the base layout throws, the pass ends with whatever children were placed before the
        /// exception. Index-out-of-bounds errors go to both the dev log and Android's log under the
        /// tag "probe"; any other exception goes only to the dev log.
        /// </summary>
        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // Layout runs inline, within the recycler's layout pass.
            {
                try
                {
                    base.OnLayoutChildren(recycler, state);
                }
                catch (Java.Lang.IndexOutOfBoundsException ex)
                {
                    DevLogGateway.LogarErro(ex);
                    Log.Error("probe", "Samsung Bug! " + ex);
                }
                catch (System.Exception ex)
                {
                    DevLogGateway.LogarErro(ex);
                }
            }
        }
    }
}
