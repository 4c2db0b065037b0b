/*
 * Wraps one single-choice custom field of an order in a select view whose view model is built from
 * that field. The static helpers find, in a collection of these wrappers, the one whose view model
 * matches a given field, and then either push a stored order value into it or copy its selection
 * back into an order value. Lookups use First, so a field with no matching wrapper throws
 * InvalidOperationException.
 */
using AndroidX.AppCompat.Widget;
using Android.Content;
using Android.Views;
using App.Droid.Views;
using Core.Pedidos.CamposCustom;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoViews
{
    public class CampoCustomListaSimplesView : SelectView<CampoCustomListaSimplesViewModel>
    {
        public CampoCustomListaSimplesView(CampoCustom campoCustom, AppCompatAutoCompleteTextView view, Context context, Action<int, string> actionSelecionarRow = null)
            : base(CampoCustomListaSimplesViewModel.Make(campoCustom), view, context, actionSelecionarRow)
        {
        }

        private bool EhViewDoCampoCustom(CampoCustom campo)
        {
            return ViewModel.EhViewModelDoCampoCustom(campo);
        }

        private void SincronizarEstado(CampoCustomPedido valor)
        {
            // The view model is synced before AtribuirTexto runs.
            ViewModel.SincronizarEstado(valor);
            AtribuirTexto();
        }

        private void PopularCampoCustomPedido(CampoCustom campo, CampoCustomPedido valor)
        {
            ViewModel.PopularCampoCustomPedido(campo, valor);
        }

        public static void PopularView(CampoCustom campo, CampoCustomPedido valor, IEnumerable<CampoCustomListaSimplesView> listaSimplesViews)
        {
            // When several wrappers match the field, only the first one in the collection receives
            // the value.
            var viewDoCampo = listaSimplesViews.First(v => v.EhViewDoCampoCustom(campo));
            viewDoCampo.SincronizarEstado(valor);
        }

        public static void PopularCampoCustomPedido(CampoCustom campo, CampoCustomPedido valor, List<CampoCustomListaSimplesView> listaSimplesViews)
        {
            var viewDoCampo = listaSimplesViews.First(v => v.EhViewDoCampoCustom(campo));
            viewDoCampo.PopularCampoCustomPedido(campo, valor);
        }
    }
}
