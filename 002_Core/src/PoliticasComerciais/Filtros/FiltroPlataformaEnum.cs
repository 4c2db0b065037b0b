/*
 * Maps platform filter keys to the sets of order origins they cover and to display names. Callers
 * pass a list of keys. ObterPlataformas unions their origin sets, ObterChavesDasPlataformas turns
 * those origins into integers, and ObterNomesDasPlataformas turns each key into a label. Keys are
 * compared case-sensitively. Unknown keys add no origins and are labelled "Desconhecida".
 */
using System.Linq;
using System.Collections.Generic;
using Core.Pedidos;

namespace Core.PoliticasComerciais.Filtros
{
    public class FiltroPlataformaEnum
    {
        private const string Todos = "";
        public const string AplicativosESistemaOnline = "apps";
        public const string B2B = "B2B";
        public const string Integracao = "Integracao";

        /// <summary>
        /// The key "apps" groups several origins, so one key can match orders from many sources;
        /// B2B and Integracao each cover a single origin.
        /// </summary>
        public static Dictionary<string, HashSet<PedidoOrigemEnum>> OrigensDoPedido { get; } =
            new Dictionary<string, HashSet<PedidoOrigemEnum>>
            {
                [AplicativosESistemaOnline] = new HashSet<PedidoOrigemEnum>
                {
                    PedidoOrigemEnum.Online,
                    PedidoOrigemEnum.Android,
                    PedidoOrigemEnum.Ios,
                    PedidoOrigemEnum.CopiadoEntreContas,
                    PedidoOrigemEnum.Desconhecida,
                    PedidoOrigemEnum.Catalogou,
                    PedidoOrigemEnum.Windows
                },
                [B2B] = new HashSet<PedidoOrigemEnum>
                {
                    PedidoOrigemEnum.B2B
                },
                [Integracao] = new HashSet<PedidoOrigemEnum>
                {
                    PedidoOrigemEnum.Integracao
                }
            };

        public static Dictionary<string, string> NomesDasPlataformas { get; } = new Dictionary<string, string>
        {
            [AplicativosESistemaOnline] = "Aplicativos e sistema online",
            [B2B] = "E-commerce B2B",
            [Integracao] = "Integração"
        };

        /// <summary>
        /// Produces one label per input, in the same order, and keeps duplicate inputs.
        /// </summary>
        public static IEnumerable<string> ObterNomesDasPlataformas(IEnumerable<string> filtrosDePlataforma)
            => filtrosDePlataforma.Select(f => NomesDasPlataformas.ContainsKey(f) ? NomesDasPlataformas[f] : "Desconhecida");

        public static HashSet<PedidoOrigemEnum> ObterPlataformas(IEnumerable<string> filtrosDePlataforma)
        {
            var origens = new HashSet<PedidoOrigemEnum>();
            foreach (var filtro in filtrosDePlataforma)
            {
                // Example: ["B2B", "Integracao", "x"] yields {B2B, Integracao}. The key "x" adds
                // nothing and raises no error, and an empty input yields an empty set.
                if (OrigensDoPedido.ContainsKey(filtro)) origens.UnionWith(OrigensDoPedido[filtro]);
            }

            return origens;
        }

        public static HashSet<int> ObterChavesDasPlataformas(IEnumerable<string> filtrosDePlataforma)
            => new HashSet<int>(ObterPlataformas(filtrosDePlataforma).Select(p => (int) p));
    }
}
