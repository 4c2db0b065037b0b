/*
 * Reads and clears the preferencias table through the multicontas database connection. The lookup
 * returns the first row whose Chave matches, or null when none does. Limpar returns true only if
 * at least one row was deleted.
 */
using Core.Infraestrutura.Database;
using System.Linq;

namespace Core.Infraestrutura.PreferenciasDoUsuario
{
    public class PreferenciasGatewaySqLite : IPreferenciasGateway
    {
        public Preferencias ObterPreferencia(string chave)
        {
            return MulticontasBD.bd
                .database
                .Table<Preferencias>()
                .FirstOrDefault(preferencia => preferencia.Chave == chave);
        }

        public bool Limpar()
        {
            var linhasAfetadas = MulticontasBD.bd
                .database
                .Execute("DELETE FROM preferencias");

            return linhasAfetadas > 0;
        }
    }
}
