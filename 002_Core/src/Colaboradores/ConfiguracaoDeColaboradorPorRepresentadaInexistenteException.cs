/*
 * Exception whose fixed message names the staff member ID and representada ID for which no
 * per-representada configuration exists.
 */
using System;

namespace Core.Colaboradores
{
    public class ConfiguracaoDeColaboradorPorRepresentadaInexistenteException : Exception
    {
        public ConfiguracaoDeColaboradorPorRepresentadaInexistenteException(int colaboradorID, int representadaID)
              : base(string.Format("Não existe ConfiguracaoDeColaboradorPorRepresentada com ColaboradorID '{0}' e com RepresentadaID '{1}'.", colaboradorID, representadaID))
        { }
    }
}
