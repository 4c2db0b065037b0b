/*
 * Reads discount policies and rules. Single policies and rules are loaded by id, and bulk results
 * are built from a list of policy ids as dictionaries keyed by int. It also returns the policies
 * linked to an order and the ids valid for a represented firm. The bulk results should be read by
 * key, not by position.
 */
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Gateway
{
    public interface IPoliticaDeDescontosGateway
    {
        Dictionary<int, PoliticaDeDescontoStruct> ObterTodasAsPoliticasDeDescontos(List<int> politicasId);
        List<PoliticaDeDescontoStruct> ObterPoliticasAssociadasAoPedido(IPedido pedido);
        List<int> ObterIdsDasPoliticasDeDescontoVigentes(int representadaId);
        RegraDeDescontoStruct ObterRegraDeDescontoPorId(int regraId);
        PoliticaDeDescontoStruct ObterPoliticaDeDescontoPorId(int politicaId);
        Dictionary<int, RegraDeDescontoStruct> ObterTodasAsRegrasDeDescontosPorPoliticaId(List<int> politicasId);
    }
}
