/*
 * Result of the gross-weight filter, exposing minimo and maximo through Apresentar.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class PesoBrutoDoPedidoAvaliado : FiltroAvaliado
    {
        public PesoBrutoDoPedidoAvaliado(PesoBrutoDoPedido filtro, bool satisfeito, decimal? minimo, decimal? maximo,
            decimal pesoBrutoDoPedido) : base(filtro, satisfeito, DefinirSugerivel(satisfeito, minimo, pesoBrutoDoPedido))
        {
            Minimo = minimo;
            Maximo = maximo;
        }

        public decimal? Minimo { get; }
        public decimal? Maximo { get; }

        public override IDictionary<string, dynamic> Apresentar() => new Dictionary<string, dynamic>()
        {
            {"minimo", Minimo},
            {"maximo", Maximo},
        };

        /// <summary>
        /// This method is static because it runs inside the base constructor call. An unsatisfied
        /// result is suggestible only below a set minimum: minimo 100 with a weight of 80 gives
        /// true, while a weight above maximo gives false.
        /// </summary>
        private static bool DefinirSugerivel(bool satisfeito, decimal? minimo, decimal pesoBrutoDoPedido)
        {
            if (satisfeito)
                return false;
            if (!minimo.HasValue)
                return false;
            return minimo > pesoBrutoDoPedido;
        }
    }
}
