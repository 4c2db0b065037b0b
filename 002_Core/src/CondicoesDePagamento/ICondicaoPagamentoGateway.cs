/*
 * Payment condition lookups per representada: the full list, its count, by one ID or a list of
 * IDs, the conditions linked to a client as objects or bare IDs, and whether any are
 * pre-registered. Argument order differs between methods: BuscarCondicoesDePagamentoPorListaDeIds
 * takes the IDs before the representada, unlike the others.
 */
using System.Collections.Generic;

namespace Core.CondicoesDePagamento
{
    public interface ICondicaoPagamentoGateway
    {
        IEnumerable<ICondicaoPagamento> BuscarCondicoesDePagamentoParaRepresentada(int representadaID);
        int BuscarQuantidadeCondicoesDePagamentoParaRepresentada(int representadaID);
        ICondicaoPagamento BuscarCondicaoDePagamentoPorID(int condicaoDePagamentoID);
        string ObterApenasNomeCondicaoDePagamentoNaoExcluidaPorId(int id);
        IEnumerable<ICondicaoPagamento> BuscarCondicoesDePagamentoVinculadasAoCliente(int representadaID, int clienteID);
        IEnumerable<int> BuscarApenasIdsCondicoesDePagamentoVinculadasAoCliente(int representadaId, int clienteId);
        IEnumerable<ICondicaoPagamento> BuscarCondicoesDePagamentoPorListaDeIds(IEnumerable<int> ids, int representadaID);
        bool PossuiCondicoesPreCadastradas(int representadaId);
    }
}
