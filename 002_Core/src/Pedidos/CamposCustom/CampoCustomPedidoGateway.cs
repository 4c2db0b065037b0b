/*
 * Reads an order's custom-field values from the local SQLite database, either from a Pedido object
 * or from an online flag plus company and order IDs. Single-value lookups reject list fields
 * marked ListaMultipla and return the first matching row. Multi-value lookups reject non-list
 * fields and return every matching row. Online orders are read from the separate online table.
 * Only the ID-based path falls back to the regular table when the online table has no rows for
 * that field. Each query keeps rows of the given company, order and field that are not flagged
 * Excluido.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;
using SQLite;

namespace Core.Pedidos.CamposCustom
{
    public class CampoCustomPedidoGateway
    {
        public CampoCustomPedido ObterCampoCustomDoPedidoDeValorUnico(Pedido pedido, CampoCustom campoCustom)
        {
            // The caller must pick the lookup that matches the field kind, otherwise an
            // ArgumentException naming the field is thrown.
            if (campoCustom.ListaMultipla)
            {
                throw new ArgumentException($"Não é possível buscar valor único para o campo extra de valor multiplo: ({ campoCustom.Nome })");
            }

            // Returns null when the order has no stored value for this field.
            return ObterCamposCustomDoPedido(pedido, campoCustom).FirstOrDefault();
        }

        public IEnumerable<CampoCustomPedido> ObterCampoCustomDoPedidoDeValorMultiplo(Pedido pedido, CampoCustom campoCustom)
        {
            if (!campoCustom.ListaMultipla)
            {
                throw new ArgumentException($"Não é possível buscar valor multiplo para o campo extra de valor único: ({ campoCustom.Nome })");
            }

            return ObterCamposCustomDoPedido(pedido, campoCustom);
        }

        private IEnumerable<CampoCustomPedido> ObterCamposCustomDoPedido(Pedido pedido, CampoCustom campoCustom)
        {
            // The choice rests on the runtime type of the Pedido. An online order whose online
            // table has no rows gets an empty result here, with no fallback to the regular table.
            if (pedido is PedidoOnline)
            {
                return ObterCamposCustomDoPedido<CampoCustomPedidoOnline>(pedido, campoCustom);
            }
            
            return ObterCamposCustomDoPedido<CampoCustomPedido>(pedido, campoCustom);
        }

        /// <summary>
        /// The returned TableQuery is lazy and hits the database each time it is enumerated. The
        /// new() constraint is what Table&lt;T&gt; demands.
        /// </summary>
        private static TableQuery<TCampoCustomPedido> ObterCamposCustomDoPedido<TCampoCustomPedido>(Pedido pedido, CampoCustom campoCustom) 
            where TCampoCustomPedido : CampoCustomPedido, new()
        {
            return MobileBD.bd.database.Table<TCampoCustomPedido>().Where(
                c => c.EmpresaID == pedido.EmpresaID
                && c.PedidoID == pedido.ID
                && c.CampoCustomID == campoCustom.ID
                && !c.Excluido);
        }

        public CampoCustomPedido ObterCampoCustomDoPedidoDeValorUnico(bool ehPedidoOnline, int empresaId, int pedidoId, CampoCustom campoCustom)
        {
            if (campoCustom.ListaMultipla)
            {
                throw new ArgumentException($"Não é possível buscar valor único para o campo extra de valor multiplo: ({ campoCustom.Nome })");
            }

            return ObterCamposCustomDoPedido(ehPedidoOnline, empresaId, pedidoId, campoCustom).FirstOrDefault();
        }

        public IEnumerable<CampoCustomPedido> ObterCampoCustomDoPedidoDeValorMultiplo(bool ehPedidoOnline, int empresaId, int pedidoId, CampoCustom campoCustom)
        {
            if (!campoCustom.ListaMultipla)
            {
                throw new ArgumentException($"Não é possível buscar valor multiplo para o campo extra de valor único: ({ campoCustom.Nome })");
            }

            return ObterCamposCustomDoPedido(ehPedidoOnline, empresaId, pedidoId, campoCustom);
        }

        private IEnumerable<CampoCustomPedido> ObterCamposCustomDoPedido(bool ehPedidoOnline, int empresaId, int pedidoId, CampoCustom campoCustom)
        {
            if (ehPedidoOnline)
            {
                var online = ObterCamposCustomDoPedido<CampoCustomPedidoOnline>(empresaId, pedidoId, campoCustom);
                // Any() runs the online query once, and the caller's enumeration runs it again.
                if (online.Any())
                {
                    return online;
                }
            }
            // Reached for non-online orders and for online orders with no online rows for this
            // field.
            return ObterCamposCustomDoPedido<CampoCustomPedido>(empresaId, pedidoId, campoCustom);
        }

        private static TableQuery<TCampoCustomPedido> ObterCamposCustomDoPedido<TCampoCustomPedido>(int empresaId, int pedidoId, CampoCustom campoCustom) 
            where TCampoCustomPedido : CampoCustomPedido, new()
        {
            return MobileBD.bd.database.Table<TCampoCustomPedido>().Where(
                c => c.EmpresaID == empresaId
                     && c.PedidoID == pedidoId
                     && c.CampoCustomID == campoCustom.ID
                     && !c.Excluido);
        }
    }
}
