/*
 * Asks the server to create B2B access for a client. It posts the client's e-mail list to the
 * client's acesso_b2b endpoint, with authentication headers and a 20-second timeout. Any failure
 * inside the request is logged and turned into a result with Sucesso false and empty Senha and
 * DominioB2B, so callers check Sucesso instead of catching.
 */
using System;
using System.Threading.Tasks;
using Core.Clientes.B2B;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Core.Clientes
{
    public class ClienteAcessoB2BGatewayAPI
    {
        public async Task<CriarSenhaAcessoB2B> CriarSenhaAcessoB2BNoServidorAsync(int clienteID, List<string> emails)
        {
            // The URL and identification are built outside the try, so errors raised there reach
            // the caller rather than the failure result.
            var url = await ObterUrlDaApi.ExecutarAsync($"clientes/{clienteID}/acesso_b2b/");

            var identificacao = GerarIdentificacaoMobile.Executar(url);

            try
            {
                // The anonymous object serializes as {"emails": [...]}.
                var payload = JsonConvert.SerializeObject(new
                {
                    emails
                });

                var acessoCriado = await RequisicaoFlurl.Criar(identificacao)
                                                                            .ComTimeout(TimeSpan.FromSeconds(20))
                                                                            .AdicionarHeadersDeAutenticacao()
                                                                            .PostJson<CriarSenhaAcessoB2B>(payload);

                return acessoCriado;
            }
            catch(Exception ex)
            {
                DevLogGateway.LogarErro(new Exception("Falha ao criar acesso B2B", ex));
                return new CriarSenhaAcessoB2B
                {
                    Sucesso = false,
                    Senha = string.Empty,
                    DominioB2B = string.Empty,
                };
            }
        }
    }
}
