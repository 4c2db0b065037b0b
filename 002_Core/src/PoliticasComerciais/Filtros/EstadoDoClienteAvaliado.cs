/*
 * Holds the result of the customer-state check. It is never marked suggestible, and it presents
 * the configured states, mapped to names by the delegate, under "nomes".
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class EstadoDoClienteAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<string> _siglas;
        private ObterNomeDoEstadoPelaSigla _obterNomeDoEstadoPelaSigla;

        public EstadoDoClienteAvaliado(Filtro filtro, bool satisfeito,
            ObterNomeDoEstadoPelaSigla obterNomeDoEstadoPelaSigla, HashSet<string> siglas) : base(filtro, satisfeito)
        {
            _siglas = siglas;
            _obterNomeDoEstadoPelaSigla = obterNomeDoEstadoPelaSigla;
            Sugerivel = false;
        }
        
        /// <summary>
        /// Takes an abbreviation and returns the display name; EstadoDoClienteFactory supplies
        /// Formatacao.NomeEstado.
        /// </summary>
        public delegate string ObterNomeDoEstadoPelaSigla(string sigla);

        public override IDictionary<string, object> Apresentar() =>
            new Dictionary<string, object>
                {
                    {Nomes, _siglas.Select(s => _obterNomeDoEstadoPelaSigla(s))}
                }
                .ToDictionary(s => s.Key, s => s.Value);
    }
}
