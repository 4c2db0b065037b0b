/*
 * Converts a custom field and its stored value or values into the JSON shape {campo, valor} used
 * for the PDF. List-type fields are rendered as the text of the selected list item, and other
 * types through the field's own GetValor.
 */
using Core.Pedidos.CamposCustom;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.PDF
{
    public record ModeloCampoCustomPDF
    {
        [JsonProperty("campo")]
        public ModeloCampoPDF Campo { get; }

        [JsonProperty("valor")]
        public object Valor { get; }

        public ModeloCampoCustomPDF(CampoCustom campo, CampoCustomPedido valor)
        {
            this.Campo = new ModeloCampoPDF(campo);

            var valorFormatado = ObterValor(campo, valor);
            if (valorFormatado != null)
                this.Valor = valorFormatado;
        }

        /// <summary>
        /// Multi-value form: Valor is always a list holding the item text for each value whose
        /// ItemListaId matches an item, skipping the rest; e.g. items {1: Azul, 2: Verde} with
        /// values 2 and 9 give [Verde].
        /// </summary>
        public ModeloCampoCustomPDF(CampoCustom campo, CampoCustomPedido[] valores)
        {
            this.Campo = new ModeloCampoPDF(campo);

            var lista = new List<object>();
            foreach (var valor in valores)
            {
                var valorFormatado = ObterValorDoCampoTipoLista(campo, valor);
                if (valorFormatado != null)
                    lista.Add(valorFormatado);
            }

            this.Valor = lista;
        }

        private string ObterValorDoCampoTipoLista(CampoCustom campo, CampoCustomPedido valor)
        {
            if (campo.Itens == null)
                return null;

            var itemLista = campo.Itens.FirstOrDefault(item => item.ID == valor.ItemListaId);
            return itemLista?.Valor;
        }

        private object ObterValor(CampoCustom campo, CampoCustomPedido valor)
        {
            var tipoDoCampo = CampoCustomEntity.ObterTipo(campo.Tipo);
            // A single list selection is still wrapped in a one-element list, matching the
            // multi-value form; no items, no match or blank text leaves Valor null.
            if (tipoDoCampo == TiposCamposCustomEdicaoPedidoEnum.CampoLista)
            {
                var valorFormatado = ObterValorDoCampoTipoLista(campo, valor);
                if (!string.IsNullOrWhiteSpace(valorFormatado))
                    return new List<string> { valorFormatado };

                return null;
            }

            return campo.GetValor(valor);
        }
    }
}
