/*
 * Immutable discount record for an order item. It holds the rule and policy ids, the applied,
 * suggested and maximum discount, flags for editing, promotions and flex balance, and the raw
 * filter JSON beside the Filtro parsed from it. A change produces a new value instead of mutating
 * this one, as AlterarDescontoAplicado shows.
 */
using Core.PoliticasComerciais.Filtros;

namespace Core.Pedidos.Modelo.ItemPedido
{
    public struct Desconto
    {
        public readonly int RegraId;
        public readonly int PoliticaId;
        public readonly string PoliticaNome;
        public readonly decimal DescontoAplicado;
        public readonly decimal DescontoSugerido;
        public readonly decimal DescontoMaximo;
        public readonly bool Editavel;
        public readonly bool AplicavelAPromocoes;
        public readonly bool MovimentaSaldoFlex;
        public readonly string FiltroJson;
        public readonly Filtro Filtro;
        public readonly int RepresentadaId;

        public Desconto(int regraId, int politicaId, string politicaNome, decimal descontoAplicado, decimal descontoSugerido, decimal descontoMaximo, bool editavel, bool aplicavelAPromocoes, bool movimentaSaldoFlex, string filtroJson, int representadaId)
        {
            RegraId = regraId;
            PoliticaId = politicaId;
            PoliticaNome = politicaNome;
            DescontoAplicado = descontoAplicado;
            DescontoSugerido = descontoSugerido;
            DescontoMaximo = descontoMaximo;
            Editavel = editavel;
            AplicavelAPromocoes = aplicavelAPromocoes;
            MovimentaSaldoFlex = movimentaSaldoFlex;
            FiltroJson = filtroJson;
            RepresentadaId = representadaId;

            // Parsing runs only for non-blank JSON and also receives representadaId; null, empty
            // or whitespace-only JSON leaves Filtro null.
            Filtro = !string.IsNullOrWhiteSpace(filtroJson) ?  ParseFiltro.ParseJsonToFiltro(filtroJson, representadaId) : null;
        }
        
        /// <summary>
        /// Short form for a discount known only by rule, amount and flex flag: every policy field
        /// is zero, false or null, and no filter is parsed.
        /// </summary>
        public Desconto(int regraId, decimal descontoAplicado, bool movimentaSaldoFlex)
        {
            RegraId = regraId;
            DescontoAplicado = descontoAplicado;
            
            PoliticaId = 0;
            PoliticaNome = null;
            DescontoSugerido = 0;
            DescontoMaximo = 0;
            Editavel = false;
            AplicavelAPromocoes = false;
            MovimentaSaldoFlex = movimentaSaldoFlex;
            FiltroJson = null;
            Filtro = null;
            RepresentadaId = 0;
        }
        

        /// <summary>
        /// Returns a copy with only the applied discount replaced. Because it goes through the full
        /// constructor, Filtro is parsed again from FiltroJson, and a value from the short
        /// constructor stays with zeroed policy fields.
        /// </summary>
        public Desconto AlterarDescontoAplicado(decimal descontoAplicado)
        {
            return new Desconto(RegraId, PoliticaId, PoliticaNome, descontoAplicado, DescontoSugerido, DescontoMaximo, Editavel, AplicavelAPromocoes, MovimentaSaldoFlex, FiltroJson, RepresentadaId);
        }
    }
}
