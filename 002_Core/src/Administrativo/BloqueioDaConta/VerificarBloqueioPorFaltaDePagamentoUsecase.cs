/*
 * Turns the account-block check into a synchronization result. A blocked account maps to
 * EmpresaBloqueada with a message chosen by the user's role; an unblocked one maps to Sucesso with
 * an empty message. Any exception from the gateway goes first to ObterErroDaApiUseCase, which may
 * turn it into an API-provided result; otherwise it is reported as a connection error.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.MensagensDeApi;

namespace Core.Administrativo.BloqueioDaConta
{
    public class VerificarBloqueioPorFaltaDePagamentoUsecase
    {
        private readonly IVerificaBloqueioGateway _gateway;
        /// <summary>
        /// Chooses between the administrator's pay-online message and the ordinary user's
        /// contact-the-administrators message.
        /// </summary>
        private readonly bool _isAdministrador;

        public const string MensagemParaUsuarioComum = "O sistema está bloqueado. Entre em contato com os administradores do sistema.";
        public const string MensagemParaAdministrador = "Conta bloqueada. Para continuar usando o sistema, faça o pagamento no sistema online.";
        public const string MensagemDeFalha = "Verifique a conexão com a internet.";

        public VerificarBloqueioPorFaltaDePagamentoUsecase(IVerificaBloqueioGateway gateway, bool isAdministrador)
        {
            _gateway = gateway;
            _isAdministrador = isAdministrador;
        }

        public async Task<Sincronizacao.ResultadoSincronizacao> Executar()
        {
            try
            {
                bool isBloqueado = await _gateway.IsBloqueado();
                return new Sincronizacao.ResultadoSincronizacao
                {
                    Status = isBloqueado ? Sincronizacao.StatusSincronizacao.EmpresaBloqueada : Sincronizacao.StatusSincronizacao.Sucesso,
                    Mensagem = isBloqueado ? CriarMensagem() : string.Empty
                };
            }
            catch (Exception ex)
            {
                var mensagemDaApi = await ObterErroDaApiUseCase.Executar(ex);
                // A non-null API result is returned as is, so its status and message take priority
                // over the generic connection error.
                if (mensagemDaApi != null)
                {
                    return mensagemDaApi;
                }

                return new Sincronizacao.ResultadoSincronizacao
                {
                    Status = Sincronizacao.StatusSincronizacao.ErroConexao,
                    Mensagem = MensagemDeFalha
                };
            }
        }

        /// <summary>
        /// Called only when the account is blocked.
        /// </summary>
        private string CriarMensagem()
        {
            if (!_isAdministrador)
            {
                return MensagemParaUsuarioComum;
            }

            return MensagemParaAdministrador;
        }
    }
}
