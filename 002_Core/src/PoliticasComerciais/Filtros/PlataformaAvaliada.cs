/*
 * Result of the platform filter, never suggestible, presenting the platform names under "nomes".
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class PlataformaAvaliada : FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<string> _ids;

        public PlataformaAvaliada(Filtro filtro, bool satisfeito, HashSet<string> ids) : base(filtro, satisfeito,
            false)
        {
            _ids = ids;
            Sugerivel = false;
        }

        public override IDictionary<string, dynamic> Apresentar()
        {
            // Names are converted from the stored identifiers only when Apresentar is called.
            var plataformas = FiltroPlataformaEnum.ObterNomesDasPlataformas(_ids);
            return new Dictionary<string, dynamic>()
            {
                {Nomes, plataformas},
            };
        }
    }
}
