/*
 * Reads profitability configurations from the local SQLite database, restricted to the account
 * given at construction. Both lookups throw ConfiguracaoRentabilidadeInexistenteException instead
 * of returning null when nothing matches.
 */
namespace Core.Pedidos.Rentabilidade
{
    using System.Linq;
    using Core.Infraestrutura.Database;

    public class ConfiguracaoRentabilidadeGatewaySQLite : IConfiguracaoRentabilidadeGateway
    {
        int contaID;

        public ConfiguracaoRentabilidadeGatewaySQLite(int contaID)
        {
            this.contaID = contaID;
        }

        public IConfiguracaoRentabilidadeStruct BuscarUltimaConfiguracaoRentabilidade(int representadaId)
        {
            // When several configurations exist for the same account and represented company, the
            // one with the highest ID is taken as the latest.
            var configuracao = MobileBD.bd.database
                .Table<ConfiguracaoRentabilidade>()
                .Where(configuracaoRentabilidade => configuracaoRentabilidade.EmpresaID == contaID 
                    && configuracaoRentabilidade.RepresentadaID == representadaId)
                .OrderByDescending(configuracaoRentabilidade => configuracaoRentabilidade.ID)
                .FirstOrDefault();

            if (configuracao == null)
            {
                // Only the account ID goes into the message, not the represented company that was
                // searched for.
                throw new ConfiguracaoRentabilidadeInexistenteException(contaID);
            }

            return configuracao;
        }

        public IConfiguracaoRentabilidadeStruct ObterPorID(int configuracaoRentabilidadeID)
        {
            // An ID that belongs to another account is treated as nonexistent.
            var configuracao = MobileBD.bd.database
                .Table<ConfiguracaoRentabilidade>()
                .Where(configuracaoRentabilidade => (configuracaoRentabilidade.ID == configuracaoRentabilidadeID && configuracaoRentabilidade.EmpresaID == contaID))
                .FirstOrDefault();

            if (configuracao == null)
            {
                throw new ConfiguracaoRentabilidadeInexistenteException(configuracaoRentabilidadeID, contaID);
            }

            return configuracao;
        }
    }
}
