/*
 * Asks the server whether the account is blocked, using the injected Flurl request.
 */
using Core.Infraestrutura.Requisicoes;
using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace Core.Administrativo.BloqueioDaConta
{
    public class VerificarBloqueioGatewayWebService : IVerificaBloqueioGateway
    {
        private const int TempoExpiracao = 20;
        private readonly RequisicaoFlurl _requestServidor;

        public VerificarBloqueioGatewayWebService(RequisicaoFlurl request)
        {
            _requestServidor = request;
        }

        public async Task<bool> IsBloqueado()
        {
            // A 20-second timeout and the authentication headers are set on the shared request
            // object before each GET.
            _requestServidor.ComTimeout(TimeSpan.FromSeconds(TempoExpiracao)).AdicionarHeadersDeAutenticacao();
            var isContaBloqueadaRespostaString = await _requestServidor.GetString().ConfigureAwait(false);
            // Case-insensitive match against "true"; any other body means not blocked.
            return isContaBloqueadaRespostaString.ToLower().Equals(bool.TrueString.ToLower());
        }
    }
}
