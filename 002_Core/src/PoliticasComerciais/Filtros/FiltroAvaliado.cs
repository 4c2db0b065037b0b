/*
 * Records one filter's evaluation: the filter, whether it matched and whether it can be suggested.
 * Subclasses override DefinirSugestao to recompute Sugerivel and Apresentar to expose display
 * data. The base versions do nothing and return an empty dictionary.
 */
using System.Collections.Generic;
using Core.Pedidos;
using Core.Pedidos.Modelo.ItemPedido;

namespace Core.PoliticasComerciais.Filtros
{
    public class FiltroAvaliado
    {
        public FiltroAvaliado(Filtro filtro, bool satisfeito, bool sugerivel = false)
        {
            Filtro = filtro;
            Satisfeito = satisfeito;
            Sugerivel = sugerivel;
        }

        public Filtro Filtro { get; }
        public bool Satisfeito { get; }
        /// <summary>
        /// Only subclasses can write this, during construction or in DefinirSugestao.
        /// </summary>
        public bool Sugerivel { get; protected set; }
        public virtual void DefinirSugestao(IItemPedido item)
        {
        }
        public virtual void DefinirSugestao(ModeloItemPedido item)
        {
        }
        public virtual IDictionary<string, object> Apresentar() => new Dictionary<string, object>();
    }
}
