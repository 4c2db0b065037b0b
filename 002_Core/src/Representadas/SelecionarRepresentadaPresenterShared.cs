/*
 * Collects the single error that representada selection can report. Once
 * SemAcessoARepresentadaDoPedido is called, EncontrouErros stays true for this instance, and the
 * message text is fixed.
 */
using Core;

namespace Core.Representadas
{
	public class SelecionarRepresentadaPresenterShared : ISelecionarRepresentadaPresenter
	{
		private bool erroRepresentada = false;
		private const string mensagemErroRepresentada = "O cliente selecionado no pedido não possui permissão de acesso a essa representada.\nFale com o administrador do sistema.";

		public void SemAcessoARepresentadaDoPedido()
		{
			erroRepresentada = true;
		}

		public bool EncontrouErros()
		{
			return erroRepresentada;
		}

		public string ObterMensagemDeErro()
		{
			return mensagemErroRepresentada;
		}
	}
}
