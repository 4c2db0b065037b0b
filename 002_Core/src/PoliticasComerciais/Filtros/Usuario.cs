/*
 * Filters order items by the user who created the order. An item passes only when its order's
 * CriadorID is in the configured ID set. The logged-in collaborator is not used in the check; it
 * is only passed on to the result for display.
 */
using Core.Colaboradores;
using Core.Pedidos;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class Usuario : Filtro
    {
        private readonly HashSet<int> _usuariosIds;
        private readonly IColaborador _colaboradorLogado;

        public Usuario(HashSet<int> ids, IColaborador colaboradorLogado)
        {
            _usuariosIds = ids;
            _colaboradorLogado = colaboradorLogado;
        }

        public HashSet<int> UsuariosIds { get { return _usuariosIds; } }

        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            // item.Pedido is used without a null check, so the item must be attached to an order.
            int idDoBlock = item.Pedido.CriadorID;

            // With ids {3, 7}, an order created by 7 passes and one created by 5 does not.
            if (_usuariosIds.Contains(idDoBlock))
            {
                return true;
            }
            return false;
        }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new UsuarioAvaliado(this, EhSatisfeitoPor(item), _usuariosIds, _colaboradorLogado);
        }
    }
}
