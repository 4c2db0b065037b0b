/*
 * Lists payment conditions for a represented firm and customer, optionally given the selected
 * condition id. It can also count them for a firm or load one by id.
 */
using Core.CondicoesDePagamento;
using System.Collections.Generic;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public interface INovoObterCondicoesDePagamentoUsecase
    {
        List<ICondicaoPagamento> Executar(int representadaID, int clienteID, int? condicaoSelecionadaId = null);
        int ExecutarCount(int representadaID);
        ICondicaoPagamento Executar(int condicaoDePagamentoID);
    }
}
