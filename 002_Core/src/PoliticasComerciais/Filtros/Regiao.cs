/*
 * Matches an order by the client's state. The region names given at construction are expanded once
 * into a set of state codes, and each item is satisfied when its order's ClienteEstado is in that
 * set. The result is a RegiaoAvaliada carrying the original region names.
 */
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;


namespace Core.PoliticasComerciais.Filtros
{
    public class Regiao : Filtro
    {
        readonly IEnumerable<string> _regioes;

        readonly HashSet<string> _estadosDaRegiao;

        public Regiao(HashSet<string> regioes)
        {
            _regioes = regioes;
            _estadosDaRegiao = new HashSet<string>(RetornaEstadosDasRegioes(regioes));
        }

        public HashSet<string> EstadosDaRegiao => _estadosDaRegiao;

        static IEnumerable<string> RetornaEstadosDasRegioes(IEnumerable<string> regioes)
        {
            var regioesParaSiglaEstado = new Dictionary<string, List<string>>
            {
                { "Norte", new List<string> { "AC", "AP", "AM", "PA", "RO", "RR", "TO" } },
                { "Nordeste", new List<string> { "AL", "BA", "CE", "MA", "PB", "PE", "PI", "RN", "SE" } },
                { "Centro Oeste", new List<string> { "DF", "GO", "MT", "MS" } },
                { "Sudeste", new List<string> { "ES", "MG", "RJ", "SP" } },
                { "Sul", new List<string> { "PR", "RS", "SC" } }
            };

            var retorno = new List<string>();
            foreach (string regiao in regioes)
                retorno.AddRange(regioesParaSiglaEstado[regiao]);

            return retorno;
        }

        protected override bool EhSatisfeitoPor(IItemPedido item) => _estadosDaRegiao.Contains(item.Pedido.ClienteEstado);

        public override FiltroAvaliado Avaliar(IItemPedido item) => new RegiaoAvaliada(this, EhSatisfeitoPor(item), _regioes);
    }
}
