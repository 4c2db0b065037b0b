/*
 * Builds one multi-select input for each multi-value custom field of an order. Make gets the view
 * models from the order, inflates a layout for each, adds it to the activity's campos_custom
 * panel, sets its visibility and wraps it in a MultiSelectView. The wrappers are kept in _views in
 * creation order. Every later operation reads back through _views: collecting the order links to
 * save, filling the validation header, toggling edit mode and finding a field's input. The private
 * projections cast each wrapper's inner view model back to CampoCustomListaMultiplaViewModel.
 */
using AndroidX.AppCompat.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using App.Droid.Utils;
using App.Droid.Views;
using Core.Infraestrutura;
using Core.Infraestrutura.Validacao.Pedido;
using Core.Pedidos.CamposCustom;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Pedidos.EdicaoPedidoViews
{
    public class CamposCustomListaMultiplaView
    {
        private readonly List<MultiSelectView> _views = new List<MultiSelectView>();

        public IEnumerable<AppCompatAutoCompleteTextView> InputViews { get => _views.Select(v => v.InputView); }

        /// <summary>
        /// This is a deferred projection, so each enumeration re-reads _views and reflects any
        /// views added since.
        /// </summary>
        private IEnumerable<CampoCustomListaMultiplaViewModel> ViewModels
        {
            get => _views.Select(ObterViewModelDoCampoCustom);
        }

        private IEnumerable<CampoCustom> CamposCustom
        {
            get => ViewModels.Select(vm => vm.ObterCampoCustom());
        }

        public static CamposCustomListaMultiplaView Make(EdicaoPedido activity, Core.Pedidos.Pedido pedido, bool visivel = true)
        {
            var camposCustomListaMultiplaView = new CamposCustomListaMultiplaView();
            // All inputs are appended to this panel after whatever it already holds, in the order
            // the view models arrive.
            var painelDosCamposCustom = activity.FindViewById<LinearLayout>(Resource.Id.campos_custom);

            foreach (var viewModel in CampoCustomListaMultiplaViewModel.MakeFromPedido(pedido))
                MakeViewDaViewModel(viewModel, activity, painelDosCamposCustom, camposCustomListaMultiplaView, visivel);

            return camposCustomListaMultiplaView;
        }

        private static void MakeViewDaViewModel(CampoCustomListaMultiplaViewModel viewModel, EdicaoPedido activity, LinearLayout painelDosCamposCustom, CamposCustomListaMultiplaView camposCustomListaMultiplaView, bool visivel = true)
        {
            var view = InflarViewEAdicionarAoPainel(activity, painelDosCamposCustom);

            // Visibility is set on the inflated layout before it is wrapped, so hidden fields
            // still get a wrapper and still take part in saving and validation.
            view.ExibirView(visivel);

            MakeMultiSelectView(viewModel, view, camposCustomListaMultiplaView, activity);
        }

        private static ViewGroup InflarViewEAdicionarAoPainel(EdicaoPedido activity, LinearLayout painelDosCamposCustom)
        {
            ViewGroup view = MultiSelectView.Inflate(activity.LayoutInflater);
            painelDosCamposCustom.AddView(view);
            return view;
        }

        private static void MakeMultiSelectView(CampoCustomListaMultiplaViewModel viewModel, ViewGroup view, CamposCustomListaMultiplaView camposCustomListaMultiplaView, Context context)
        {
            var multiSelectView = MultiSelectView.Make(viewModel, view, context);
            camposCustomListaMultiplaView.AdicionarView(multiSelectView);
        }

        private void AdicionarView(MultiSelectView multiSelectView)
        {
            _views.Add(multiSelectView);
        }

        public List<CampoCustomPedido> ObterCamposParaSalvarRegistro(Core.Pedidos.Pedido pedido)
        {
            // SelectMany concatenates each view's links in _views order, and a view with no links
            // adds nothing. With no views, the result is an empty list.
            return _views.SelectMany(view => ObterVinculos(pedido, ObterViewModelDoCampoCustom(view))).ToList();
        }

        private IEnumerable<CampoCustomPedido> ObterVinculos(Core.Pedidos.Pedido pedido, CampoCustomListaMultiplaViewModel viewModel)
        {
            return viewModel.ObterVinculos(pedido);
        }

        internal void AtribuirEdicaoLiberada(bool edicaoLiberada)
        {
            _views.ForEach(v =>
            {
                v.AtribuirValorParaPropriedadeEnabled(edicaoLiberada);
            });
        }

        public void AtribuirAoCabecalhoDoPedidoParaValidacao(CabecalhoDoPedidoParaValidacao cabecalho)
        {
            var vinculos = ObterCamposParaSalvarRegistro(cabecalho.Pedido);
            // The links are built from the header's own order and then grouped with the fields
            // from the live projection. Each field is paired with the links from the list just
            // built.
            cabecalho.CamposCustomMultiplo = CampoCustomListaMultiplaViewModel.AgruparCampoComVinculos(CamposCustom, vinculos);
        }

        public View ObterInputView(CampoCustom campoCustom)
        {
            // First throws InvalidOperationException when no view model Id equals the field's ID.
            return _views.First(v => ObterViewModelDoCampoCustom(v).Id == campoCustom.ID).InputView;
        }

        private CampoCustomListaMultiplaViewModel ObterViewModelDoCampoCustom(MultiSelectView view)
        {
            // The cast relies on the wrapper's inner view model being a
            // CampoCustomListaMultiplaViewModel; any other type throws InvalidCastException.
            return ((CampoCustomListaMultiplaViewModel)view.ViewModel.MultiSelectViewModel);
        }
    }
}
