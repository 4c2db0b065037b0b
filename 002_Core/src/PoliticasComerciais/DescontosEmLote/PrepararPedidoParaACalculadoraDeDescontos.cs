/*
 * Produces the order the discount calculator should see: the result of cloning the given order,
 * with an optional new or edited item merged in. An edited item replaces the item with the same ID
 * and ProdutoID and keeps that item's ConfiguracaoICMSSTID. The item added to the order is a clone
 * of the one passed in.
 */
using System.Linq;
using Core.Pedidos;
using Core.Pedidos.Modelo;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class PrepararPedidoParaACalculadoraDeDescontos
    {
        /// <summary>
        /// Virtual, so a subclass can replace the preparation. With itemNovoOuAlterado null, the
        /// clone is returned unchanged.
        /// </summary>
        public virtual IPedido Executar(IPedido pedidoOriginal, IItemPedido itemNovoOuAlterado = null)
        {
            IPedido pedido = pedidoOriginal.Clone();
            AcrescentarItemNovoOuSubstituirItemAlterado(pedido, itemNovoOuAlterado);
            return pedido;
        }

        private static void AcrescentarItemNovoOuSubstituirItemAlterado(IPedido pedido,
            IItemPedido itemNovoOuAlterado)
        {
            if (itemNovoOuAlterado != null)
            {
                // Se pedido em GridV3, acrescenta item somente se ele tiver o ID do produto agregador preenchido
                if (itemNovoOuAlterado.Produto?.VersaoGrade == VersaoGrade.GradeV3 &&
                    !itemNovoOuAlterado.ProdutoAgregadorId.HasValue)
                    return;

                var itemExistente = ObterItemExistente(pedido, itemNovoOuAlterado);
                if (itemExistente != null)
                {
                    // Writes onto the caller's itemNovoOuAlterado before it is cloned, so the
                    // clone added below carries the existing ConfiguracaoICMSSTID.
                    SalvarInformacoesQueNaoPodemSerAlteradas(itemExistente, itemNovoOuAlterado);
                    RemoverItemExistenteDoPedido(pedido, itemExistente);
                }
                pedido.AdicionarItemSemGravarNoBancoDeDados(itemNovoOuAlterado.Clone());
            }
        }

        private static IItemPedido ObterItemExistente(IPedido pedido, IItemPedido itemNovoOuAlterado)
        {
            // Both ID and ProdutoID must match. An item whose ID coincides with an existing item
            // of another product is added alongside that item, not in its place.
            var itemExistente = pedido.Itens.FirstOrDefault(item => item.ID == itemNovoOuAlterado.ID && item.ProdutoID == itemNovoOuAlterado.ProdutoID);
            return itemExistente;
        }

        private static void SalvarInformacoesQueNaoPodemSerAlteradas(IItemPedido itemExistente,
            IItemPedido itemNovoOuAlterado)
        {
            itemNovoOuAlterado.ConfiguracaoICMSSTID = itemExistente.ConfiguracaoICMSSTID;
        }

        private static void RemoverItemExistenteDoPedido(IPedido pedido, IItemPedido itemExistente)
        {
            pedido.RemoverItemSemGravarNoBancoDeDados(itemExistente);
        }
    }
}
