/*
 * Reads settings per empresa: a day count looked up by key, the required client registration
 * fields, and flags for duplicate order items, zero-price sales and, per colaborador as well,
 * seeing other sellers' orders in client detail.
 */
using System.Collections.Generic;
using Core.Clientes;

namespace Core.Configuracoes
{
    public interface IConfiguracoesGateway
    {
        int BuscarDiasParaExibirSincronizacao(string chave, int empresaId);

        List<CamposObrigatoriosCadastroCliente> BuscarCamposObrigatoriosCadastroCliente(int empresaId);

        bool PermiteDuplicarItensNoPedido(int empresaId);

        bool ObterConfiguracaoParaBloquearVendaProdutosComPrecoZerado(int empresaId);

        bool ObterConfiguracaoParaVisualizarPedidosDeOutrosVendedoresNoDetalhamentoDoCliente(int empresaId, int colaboradorId);
    }
}
