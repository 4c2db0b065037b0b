/*
 * Fetches a customer's credit limits from the API and wraps them, together with the logged-in
 * company's NomeEmpresa from the session, in a ModeloLimiteCredito. The GET uses the mobile
 * identification URL, authentication headers and a 20-second timeout; nothing here catches
 * exceptions, so request failures reach the caller.
 */
using System;
using System.Threading.Tasks;
using Core.Clientes.LimiteDeCredito.Interfaces;
using Core.Clientes.LimiteDeCredito.Responses;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;

namespace Core.Clientes.LimiteDeCredito
{
    public class LimiteCreditoService : ILimiteCreditoService
    {
        public async Task<ModeloLimiteCredito> ObterModeloLimiteCreditoAsync(int clienteId)
        {
            var limiteCredito = await BuscarLimitesDeCreditoDoClienteAsync(clienteId);
            var nomeFantasia = Sessao.sessao.EmpresaLogada.NomeEmpresa;
            return new ModeloLimiteCredito(limiteCredito, nomeFantasia);
        }

        private static async Task<LimiteCreditoResponse> BuscarLimitesDeCreditoDoClienteAsync(int clienteId)
        {
            var url = await ObterUrlDaApi.ExecutarAsync($"limites-credito-cliente/{clienteId}/");
            return await RequisicaoFlurl
                .Criar(GerarIdentificacaoMobile.Executar(url))
                .ComTimeout(TimeSpan.FromSeconds(20))
                .AdicionarHeadersDeAutenticacao()
                .GetJson<LimiteCreditoResponse>();
        }
    }
}
