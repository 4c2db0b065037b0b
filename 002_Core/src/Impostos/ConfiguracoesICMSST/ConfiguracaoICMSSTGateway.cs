/*
 * Looks up ICMS ST configurations for one account. The criteria lookup needs an exact match on
 * state, fiscal exception and NCM among non-deleted rows. On a miss it throws
 * ConfiguracaoICMSSTInexistenteException. The lookup by ID ignores Excluido and throws
 * ConfiguracaoICMSSTPorIDInexistenteException instead.
 */
using System.Linq;
using Core.Infraestrutura.Database;
using SQLite;

namespace Core.Impostos.ConfiguracoesICMSST
{
	public class ConfiguracaoICMSSTGateway : IConfiguracaoICMSSTGateway
	{
		private readonly int _contaID;

		public ConfiguracaoICMSSTGateway(int contaID)
		{
			_contaID = contaID;
		}

		public IConfiguracaoICMSST ObterConfiguracaoICMSST(int ncmId, string estadoDestino, int? excecaoFiscalId)
		{
			var configuracoesICMSST =
				MobileBD.bd.database.Table<ConfiguracaoICMSST>()
					.Where(x => x.EmpresaID == _contaID)
					.Where(x => x.EstadoDestino == estadoDestino)
					.Where(x => x.ExcecaoFiscalID == excecaoFiscalId)
					.Where(x => x.NCMID == ncmId)
					.Where(x => x.Excluido == false);

			// Any and First each run the query, and with several matches the first returned row is
			// taken, with no ordering.
			if (configuracoesICMSST.Any())
			{
				return configuracoesICMSST.First();
			}

			throw new ConfiguracaoICMSSTInexistenteException();
		}

		public IConfiguracaoICMSST ObterConfiguracaoICMSSTPorID(int ID)
		{
			var configuracoesICMSST =
				MobileBD.bd.database.Table<ConfiguracaoICMSST>()
					.Where(x => x.EmpresaID == _contaID)
					.Where(x => x.ID == ID);

			if (configuracoesICMSST.Any())
			{
				return configuracoesICMSST.First();
			}

			throw new ConfiguracaoICMSSTPorIDInexistenteException(ID);
		}
	}
}
