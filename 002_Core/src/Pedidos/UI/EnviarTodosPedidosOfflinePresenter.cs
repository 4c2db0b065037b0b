/*
 * Shows the dialogs around sending every offline order at once. Before sending, it asks for
 * confirmation. During the send it shows a progress dialog, and afterwards it reports a send
 * exception, a partial or total failure, or an unexpected error. Text dialogs go through
 * IAlertView and the progress dialog through IDeviceContext. Each wording picks singular or plural
 * text from the counts passed in. MostrarAvaliador starts the store rating check, using a
 * preferences object created along with the presenter.
 */
using Core.AvaliacoesDoApp;
using Core.Infraestrutura;
using Core.Infraestrutura.Preferencias;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using System.Threading.Tasks;

namespace Core.Pedidos.UI
{
    public class EnviarTodosPedidosOfflinePresenter
    {
        private readonly IDeviceContext _deviceContext;
        private readonly IAlertView _alertView;
        private readonly IAvaliadorNativo _avaliadorNativo;
        /// <summary>
        /// Created once per presenter from the factory and used only when building the rating check
        /// in MostrarAvaliador.
        /// </summary>
        private IPreferencias preferencias = PreferenciasFactory.Make();

        public EnviarTodosPedidosOfflinePresenter(IDeviceContext deviceContext, IAlertView alertView, IAvaliadorNativo avaliadorNativo)
        {
            _deviceContext = deviceContext;
            _alertView = alertView;
            _avaliadorNativo = avaliadorNativo;
        }

        /// <summary>
        /// The result is whatever ExibirPergunta yields for the chosen button, where "Enviar agora"
        /// is the confirming option and "Cancelar" the other.
        /// </summary>
        public async Task<bool> ConfirmarSincronizacaoAsync(int quantidadeDePedidosOffline)
        {
            return await _alertView.ExibirPergunta(
                "Atenção!",
                ObterDescricaoParaConfirmarSincronizacao(quantidadeDePedidosOffline),
                "Enviar agora",
                "Cancelar"
            );
        }

        private static string ObterDescricaoParaConfirmarSincronizacao(int quantidadeDePedidosOffline)
        {
            // Zero and negative counts also fall into the singular text, so 0 reads as "1 pedido".
            // A count of 3 gives "enviar os 3 pedidos". Both texts add that quotes are not sent.
            if (quantidadeDePedidosOffline <= 1)
            {
                return "Tem certeza que deseja enviar 1 pedido para o sistema online? Os orçamentos não serão enviados.";
            }

            return $"Tem certeza que deseja enviar os {quantidadeDePedidosOffline} pedidos para o sistema online? Os orçamentos não serão enviados.";
        }

        public async Task ApresentarFalhaAoEnviarPedidoExceptionAsync(FalhaAoEnviarPedidoException falhaAoEnviarPedidoException)
        {
            await _alertView.ExibirMensagem(
                "Atenção!",
                falhaAoEnviarPedidoException.Message,
                "Ok");
        }

        /// <summary>
        /// The body is the not-sent description, a blank line, then the success suffix. For
        /// example, 2 unsent and 5 sent gives the title "2 pedidos não foram enviados" and a body
        /// ending "Os outros 5 pedidos foram enviados com sucesso."
        /// </summary>
        public async Task ApresentarPedidosOfflineParcialmenteEnviadosAsync(int quantidadeDePedidosOfflineNaoEnviados, int quantidadeDePedidosOfflineEnviadosComSucesso)
        {
            await _alertView.ExibirMensagem(
                ObterTituloParaApresentarPedidosOfflineNaoEnviados(quantidadeDePedidosOfflineNaoEnviados),
                ObterDescricaoParaApresentarPedidosOfflineNaoEnviados(quantidadeDePedidosOfflineNaoEnviados) + "\n\n"
                + ObterSufixoDaDescricaoParaApresentarPedidosOfflineParcialmenteEnviados(quantidadeDePedidosOfflineEnviadosComSucesso),
                "Fechar");
        }

        public async Task ApresentarPedidosOfflineNaoEnviadosAsync(int quantidadeDePedidosOfflineNaoEnviados)
        {
            await _alertView.ExibirMensagem(
                ObterTituloParaApresentarPedidosOfflineNaoEnviados(quantidadeDePedidosOfflineNaoEnviados),
                ObterDescricaoParaApresentarPedidosOfflineNaoEnviados(quantidadeDePedidosOfflineNaoEnviados),
                "Fechar");
        }

        private static string ObterTituloParaApresentarPedidosOfflineNaoEnviados(int quantidadeDePedidosOfflineNaoEnviados)
        {
            // Same rule as the other texts: any count of 1 or less, including 0, uses the singular
            // title.
            if (quantidadeDePedidosOfflineNaoEnviados <= 1)
            {
                return "1 pedido não foi enviado";
            }
            return $"{quantidadeDePedidosOfflineNaoEnviados} pedidos não foram enviados";
        }

        private static string ObterDescricaoParaApresentarPedidosOfflineNaoEnviados(int quantidadeDePedidosOfflineNaoEnviados)
        {
            if (quantidadeDePedidosOfflineNaoEnviados <= 1)
            {
                return "Existem divergências neste pedido, você deve enviá-lo individualmente.";
            }
            return "Existem divergências nestes pedidos, você deve enviá-los individualmente.";
        }

        private static string ObterSufixoDaDescricaoParaApresentarPedidosOfflineParcialmenteEnviados(int quantidadeDePedidosOfflineEnviadosComSucesso)
        {
            // The plural form starts with "Os outros" because it follows the list of failures in
            // the partial message. A count of 1 or less is singular.
            if (quantidadeDePedidosOfflineEnviadosComSucesso <= 1)
            {
                return "1 pedido foi enviado com sucesso.";
            }
            return $"Os outros {quantidadeDePedidosOfflineEnviadosComSucesso} pedidos foram enviados com sucesso.";
        }

        public void IniciarDialogProgresso()
        {
            _deviceContext.IniciarDialogProgresso("Sincronizando Pedidos", "Iniciando Envio de Pedidos");
        }

        /// <summary>
        /// Sets the dialog maximum to the total before setting the current value, so the value is
        /// placed against the intended range. For example, (2, 5) shows "Enviando pedido 2 de 5" at
        /// position 2 of 5.
        /// </summary>
        public void AtualizarProgressoFinalDialog(int enviandoPedido, int quantidadeDePedidosTotal)
        {
            string mensagem = ObterMensagemParaDialogProgresso(enviandoPedido, quantidadeDePedidosTotal);

            _deviceContext.AtualizarProgressoFinalDialog(quantidadeDePedidosTotal);
            _deviceContext.AtualizarDialogProgresso(mensagem, false, enviandoPedido);
        }

        private static string ObterMensagemParaDialogProgresso(int indiceDoPedidoAtual, int quantidadeDePedidosTotal)
        {
            return $"Enviando pedido {indiceDoPedidoAtual} de {quantidadeDePedidosTotal}";
        }

        public async Task FecharDialogProgressoAsync()
        {
            await _deviceContext.FecharDialogProgressoAsync();
        }

        public async Task ApresentarFalhaGenericaAsync()
        {
            await _alertView.ExibirMensagem("Algo inesperado aconteceu", "Aguarde alguns instantes e tente novamente.", "Fechar");
        }

        /// <summary>
        /// Builds a new rating checker on every call and hands its task to
        /// TaskExceptions.TentarExecutar. This method itself does not await that task.
        /// </summary>
        public void MostrarAvaliador()
        {
            var avaliacaoAppNaLoja = new AvaliarAplicativoNaLoja(_alertView, _avaliadorNativo, preferencias);
            TaskExceptions.TentarExecutar(avaliacaoAppNaLoja.VerificarExibicaoAsync());
        }
    }
}
