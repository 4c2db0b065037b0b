/*
 * Read-only view model for one item affected by an applied rule, with JSON round-tripping.
 * MakeFromItemPedido takes the name and code from the item. It takes the applied discount from the
 * item's rule entry matching the rule id, and DescontoMaximo from the rule view model. The factory
 * maps this over a set of items lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.CasasDecimais;
using Core.Pedidos;
using Newtonsoft.Json;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class RegraAplicadaItemViewModel
    {
        /// <summary>
        /// JsonProperty on the parameters lets Newtonsoft.Json bind the get-only properties through
        /// this constructor; the JSON key Desconto maps to descontoAplicado.
        /// </summary>
        public RegraAplicadaItemViewModel([JsonProperty("NomeDoItem")] string nomeDoItem,
            [JsonProperty("CodigoDoItem")] string codigoDoItem, [JsonProperty("Desconto")] decimal descontoAplicado,
            [JsonProperty("DescontoMaximo")] decimal descontoMaximo)
        {
            DescontoMaximo = descontoMaximo;
            NomeDoItem = nomeDoItem;
            CodigoDoItem = codigoDoItem;
            Desconto = descontoAplicado;
        }

        public string NomeDoItem { get; }

        public string CodigoDoItem { get; }

        public decimal Desconto { get; }

        /// <summary>
        /// Derived from DescontoMaximo, excluded from JSON and recomputed after deserialization.
        /// </summary>
        [JsonIgnore]
        public string DescontoLabel => $"{PoliticaPresenter.ObterLabelPeloDescontoMaximo(DescontoMaximo)}:";

        public decimal DescontoMaximo { get; }

        public string ObterDescontoFormatado()
        {
            // Math.Abs drops the sign, so -5 and 5 are formatted alike.
            return CamposDoItemDoPedido.DescontoDePolitica.ApresentarComSimbolo(Math.Abs(Desconto));
        }

        public static RegraAplicadaItemViewModel MakeFromItemPedido(IItemPedido itemPedido, PoliticaRegraViewModel regraViewModel)
        {
            // First throws InvalidOperationException when the item has no entry for this RegraId,
            // so every item passed must carry the rule.
            IRegraItemPedido regraAplicada = itemPedido.RegrasItemPedidoPolitica
                    .First(x => x.RegraID == regraViewModel.RegraId);
            
            return new RegraAplicadaItemViewModel(
                itemPedido.ProdutoNome,
                itemPedido.ProdutoCodigo,
                regraAplicada.Desconto,
                regraViewModel.DescontoViewModel.Desconto);
        }

        public static string Serializar(IEnumerable<RegraAplicadaItemViewModel> regraAplicadaItems)
        {
            return JsonConvert.SerializeObject(regraAplicadaItems);
        }

        public static List<RegraAplicadaItemViewModel> Desserializar(string json)
        {
            return JsonConvert.DeserializeObject<List<RegraAplicadaItemViewModel>>(json);
        }
    }

    public static class RegraAplicadaItemViewModelFactory
    {
        public static IEnumerable<RegraAplicadaItemViewModel> MakeFromItemPedido(PoliticaRegraViewModel regraViewModel, IEnumerable<IItemPedido> itensDoPedido)
        {
            return itensDoPedido.Select(item => RegraAplicadaItemViewModel.MakeFromItemPedido(item, regraViewModel));
        }
    }
}
