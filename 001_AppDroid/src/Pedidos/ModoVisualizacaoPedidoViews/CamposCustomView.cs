/*
 * Fills the read-only custom-fields panel of an order view with one row per custom field that has
 * a value. Single-value fields come first, each shown as a name and its UI text. Multi-select
 * fields follow, each shown as its name plus one disabled chip per selected option. Both passes
 * inflate item layouts and append them to the same panel.
 */
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using App.Droid.Extensions;
using Core.Pedidos;
using Core.Pedidos.CamposCustom;
using Google.Android.Material.Chip;
using System.Linq;

namespace App.Droid.Pedidos.ModoVisualizacaoPedidoViews
{
    public class CamposCustomView
    {
        public void PopularCamposCustom(Pedido pedido, AppCompatActivity activity)
        {
            LinearLayout painelCamposCustom = activity.FindViewById<LinearLayout>(Resource.Id.painelCamposCustom);
            LayoutInflater layoutInflater = activity.LayoutInflater;
            // The order of these two calls sets the order of rows in the panel.
            PopularCamposSimples(pedido, layoutInflater, painelCamposCustom);
            PopularCamposMultiplos(pedido, layoutInflater, painelCamposCustom);
        }

        private static void PopularCamposSimples(Pedido pedido, LayoutInflater layoutInflater, LinearLayout painelCamposCustom)
        {
            var personalizados = CampoCustomPedido.Buscar(pedido);

            foreach (var campoCustom in personalizados)
            {
                // The value is converted to its UI text first, so fields whose text is blank or
                // whitespace are skipped and get no row.
                string valorNaUI = campoCustom.Key.GetValorUI(campoCustom.Value);

                if (string.IsNullOrWhiteSpace(valorNaUI))
                {
                    continue;
                }
                
                // Inflated without a parent and attached later by AddView, after its orientation
                // and texts are set.
                var itemCamposCustom = layoutInflater.Inflate(Resource.Layout.item_campos_custom, null) as LinearLayout;
                itemCamposCustom.Orientation = Orientation.Vertical;
                var nomeDoCampo = itemCamposCustom.FindViewById(Resource.Id.nomeDoCampo) as TextView;
                // The label combines the field name with its format.
                nomeDoCampo.Text = CampoCustomEntity.ObterNomeComFormato(campoCustom.Key.Nome, campoCustom.Key.Formato);
                var valorDoCampo = itemCamposCustom.FindViewById(Resource.Id.valorDoCampo) as TextView;
                valorDoCampo.Text = valorNaUI;
                painelCamposCustom.AddView(itemCamposCustom);
            }
            
        }
        
        private static void PopularCamposMultiplos(Pedido pedido, LayoutInflater layoutInflater, LinearLayout painelCamposCustom)
        {
            // Only filled multi-select fields produce a row.
            var camposCustomMultipla = CampoCustomListaMultiplaViewModel.MakeFromPedido(pedido).Where(v => v.Preenchido);

            foreach (var campoCustom in camposCustomMultipla)
            {
                var itemCamposCustomMultipla = InflarLayout(layoutInflater);
                itemCamposCustomMultipla.FindViewById<TextView>(Resource.Id.nomeDoCampo).Text = campoCustom.Nome;
                var chipGroupValorDoCampo = itemCamposCustomMultipla.FindViewById<ChipGroup>(Resource.Id.valorDoCampo);
                PopularChips(campoCustom, chipGroupValorDoCampo);
                painelCamposCustom.AddView(itemCamposCustomMultipla);
            }
        }

        private static LinearLayoutCompat InflarLayout(LayoutInflater layoutInflater)
        {
            var itemCamposCustomMultipla = (LinearLayoutCompat)layoutInflater.Inflate(Resource.Layout.item_campos_custom_multipla, null);
            itemCamposCustomMultipla.Orientation = LinearLayoutCompat.Vertical;
            return itemCamposCustomMultipla;
        }

        private static void PopularChips(CampoCustomListaMultiplaViewModel viewModel, ChipGroup chipGroup)
        {
            foreach (var item in viewModel.Selecionados)
            {
                var chip = chipGroup.CriarChipComEstiloEntry();
                chip.Text = item.Texto;
                // Disabled so the chips only display the selection; the background comes from the
                // app's color resource.
                chip.Enabled = false;
                chip.SetChipBackgroundColorResource(Resource.Color.background);
                chipGroup.AddView(chip);
            }
        }

    }
}
