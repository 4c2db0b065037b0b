/*
 * Decides which status icon for a client's bills the presenter shows. If the account lacks the
 * feature, the icon is hidden and the gateway is not consulted. Otherwise the gateway's status
 * picks an overdue icon, an open icon, or hides the icon. The factory works out the access flag
 * from the account's plan.
 */
using Core.Administrativo;

namespace Core.Clientes.Titulos
{
	public class MostrarIconeTitulosUsecase
	{
		/// <summary>
		/// Fixed at construction, so a change in plan needs a new use case instance.
		/// </summary>
		private readonly bool _contaPossuiAcessoAoRecursoDeTitulos;
		private readonly IMostrarIconeTitulosPresenter _presenter;
		private readonly ITitulosGateway _titulosGateway;

		public MostrarIconeTitulosUsecase(bool contaPossuiAcessoAoRecursoDeTitulos, IMostrarIconeTitulosPresenter presenter, ITitulosGateway titulosGateway)
		{
			_contaPossuiAcessoAoRecursoDeTitulos = contaPossuiAcessoAoRecursoDeTitulos;
			_presenter = presenter;
			_titulosGateway = titulosGateway;
		}

		/// <summary>
		/// Returns early after hiding the icon, so no database query runs for accounts without the
		/// feature.
		/// </summary>
		public void VerificarTitulosAbertosOuVencidos(int clienteId)
		{
			if (EsconderIconeSeContaNaoPossuirAcessoAoRecurso())
			{
				return;
			}

			var statusTitulosAbertosDoCliente = _titulosGateway.ConsultarStatusDosTitulosAbertosDoCliente(clienteId);
			ExibirIconeDeAcordoComStatusTitulosAbertosDoCliente(statusTitulosAbertosDoCliente);
		}

		/// <summary>
		/// Public so that a status computed elsewhere can be shown directly. The access check is
		/// repeated here for that path.
		/// </summary>
		public void ExibirIconeDeAcordoComStatusTitulosAbertosDoCliente(StatusTitulosAbertosDoCliente statusTitulosAbertosDoCliente)
		{
			if (EsconderIconeSeContaNaoPossuirAcessoAoRecurso())
			{
				return;
			}

			switch (statusTitulosAbertosDoCliente)
			{
				case StatusTitulosAbertosDoCliente.PossuiTitulosVencidos:
					_presenter.MostrarIconeTitulosVencidos();
					break;
				case StatusTitulosAbertosDoCliente.PossuiTitulosAbertos:
					_presenter.MostrarIconeTitulosAbertos();
					break;
				case StatusTitulosAbertosDoCliente.NaoPossuiTitulos:
				// Any unlisted status value also hides the icon.
				default:
					_presenter.EsconderIconeTitulos();
					break;
			}
		}

		/// <summary>
		/// Hides the icon itself when it returns true, so callers only need to stop.
		/// </summary>
		private bool EsconderIconeSeContaNaoPossuirAcessoAoRecurso()
		{
			if (!_contaPossuiAcessoAoRecursoDeTitulos)
			{
				_presenter.EsconderIconeTitulos();
				return true;
			}

			return false;
		}
	}

	public static class MostrarIconeTitulosUsecaseFactory
	{
		public static MostrarIconeTitulosUsecase Make(IMostrarIconeTitulosPresenter presenter, int contaID)
		{
			// Access is true when Recursos.Titulos contains the plan field read from the account
			// with this id.
			var recursosLiberados = Empresas.ContaGatewaySQLiteFactory.Make(contaID).ObterCampoPlano();
			var titulosGatewaySQLite = new TitulosGatewaySQLite();
			return new MostrarIconeTitulosUsecase(Recursos.Titulos.Contains(recursosLiberados), presenter, titulosGatewaySQLite);
		}
	}
}
