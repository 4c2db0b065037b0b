/*
 * Lists a company's non-deleted carriers, sorted in memory by name with accents and surrounding
 * spaces removed. It also loads one carrier by ID from the shared database.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;

namespace Core.Transportadoras
{
    public class TransportadoraGatewaySQLite : ITransportadoraGateway
    {
        private readonly int _empresaID;

        public TransportadoraGatewaySQLite(int empresaID)
        {
            _empresaID = empresaID;
        }

        public IEnumerable<Transportadora> Buscar()
        {
            var transportadoras = MobileBD.bd.database.Table<Transportadora>()
                                          .Where(c => c.EmpresaID == _empresaID)
                                          .Where(c => c.Excluido == false)
                                          .ToList();

            return ReordenarIgnorandoAcentosEEspacosNoComecoEFimDoNome(transportadoras);
        }

        public Transportadora ObterPorID(int transportadoraId)
        {
            // Looks up by ID alone, without filtering by company or deletion flag.
            return MobileBD.bd.GetItem<Transportadora>(transportadoraId);
        }

        private IEnumerable<Transportadora> ReordenarIgnorandoAcentosEEspacosNoComecoEFimDoNome(IEnumerable<Transportadora> transportadoras)
        {
            // Example: " Ágil" and "Beta" compare as "Agil" and "Beta", so they keep that order.
            return transportadoras.OrderBy(t => Formatacao.RemoverAcentos(t.Nome.Trim()));
        }
    }
}
