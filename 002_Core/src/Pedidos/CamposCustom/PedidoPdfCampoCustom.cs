/*
 * Turns an order's custom fields marked visible to clients into title and text pairs and passes
 * each to a caller-supplied cell-adding delegate, returning how many cells were added.
 * Single-value fields come first, then list fields. A single value is shown through GetValorUI and
 * skipped when blank. A list field shows the names of its linked options joined by ", " and is
 * skipped when no option is linked.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.CamposCustom
{
    public static class PedidoPdfCampoCustom
    {
        public static int AdicionarCelulas(Pedido pedido, AdicionarCelulaDeCampoCustomNoPdfDelegate adicionarCelula)
        {
            // Materialized once so the delegate calls and the returned count cover the same pairs
            // and the queries run only once.
            var camposExibiveisParaClientes = BuscarExibiveisParaCliente(pedido).ToList();

            camposExibiveisParaClientes
                .ForEach(campo => adicionarCelula(campo.Key + ": ", campo.Value));

            return camposExibiveisParaClientes.Count;
        }

        public static IEnumerable<KeyValuePair<string, string>> BuscarExibiveisParaCliente(Pedido pedido)
        {
            var resultado = new List<KeyValuePair<string, string>>();
            resultado.AddRange(BuscarCamposSimples(pedido));
            resultado.AddRange(BuscarCamposMultiplos(pedido));
            return resultado;
        }

        private static IEnumerable<KeyValuePair<string, string>> BuscarCamposMultiplos(Pedido pedido)
        {
            return CampoCustomPedido.BuscarCamposDeValorMultiplo(pedido)
                .Where(campoComVinculos => campoComVinculos.Key.ExibirParaClientes.GetValueOrDefault())
                .Select(campoComVinculos => new
                {
                    campoComVinculos.Key.Nome,
                    OpcoesVinculadas = ObterOpcoesVinculadas(campoComVinculos.Key, campoComVinculos.Value)
                })
                .Where(campoComVinculos => campoComVinculos.OpcoesVinculadas.Any())
                .Select(campoComVinculos => new KeyValuePair<string, string>(campoComVinculos.Nome, string.Join(", ", campoComVinculos.OpcoesVinculadas)));
        }
        
        private static IEnumerable<string> ObterOpcoesVinculadas(CampoCustom campo, IEnumerable<CampoCustomPedido> vinculos)
        {
            // Option order follows the field's Itens, not the link order. Options A(1), B(2), C(3)
            // with links to 3 and 1 yield "A, C". Links to options missing from Itens are dropped.
            return campo.Itens
                .Where(itemLista => vinculos.Any(vinculo => vinculo.ItemListaId == itemLista.ID))
                .Select(itemLista => itemLista.Valor);
        }

        private static IEnumerable<KeyValuePair<string, string>> BuscarCamposSimples(Pedido pedido)
        {
            return CampoCustomPedido.Buscar(pedido)
                .Where(x => x.Key.ExibirParaClientes.GetValueOrDefault())
                .Select(x => new { x.Key.Nome, Valor = x.Key.GetValorUI(x.Value) })
                .Where(x => !string.IsNullOrWhiteSpace(x.Valor))
                .Select(x => new KeyValuePair<string, string>(x.Nome, x.Valor));
        }
        
        public delegate void AdicionarCelulaDeCampoCustomNoPdfDelegate(string titulo, string texto);
    }
}
