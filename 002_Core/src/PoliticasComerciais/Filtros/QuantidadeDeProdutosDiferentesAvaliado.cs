/*
 * Records the result of the distinct-product check with its bounds and count, and exposes them
 * under fixed keys through Apresentar. It marks the result suggestible when the count falls short
 * of the minimum.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDeProdutosDiferentesAvaliado : FiltroAvaliado
    {
        public const string MinimoChave = "minimo";
        public const string MaximoChave = "maximo";
        public const string QuantidadeDeProdutosDiferentesChave = "quantidadeDeProdutosDiferentesNoPedido";

        public readonly decimal? Minimo;
        public readonly decimal? Maximo;

        public readonly decimal QuantidadeDeProdutosDiferentesNoPedido;

        public QuantidadeDeProdutosDiferentesAvaliado(Filtro filtro, bool satisfeito, decimal? minimo,
                                                      decimal? maximo, int quantidadeDeProdutosDiferentesNoPedido) : base(filtro, satisfeito, false)
        {
            Minimo = minimo;
            Maximo = maximo;
            QuantidadeDeProdutosDiferentesNoPedido = quantidadeDeProdutosDiferentesNoPedido;
        }

        public override void DefinirSugestao(Pedidos.IItemPedido item)
        {
            // The lifted comparison is false when Minimo is null, so only a failed check with a
            // minimum above the count is suggestible; exceeding the maximum never is.
            Sugerivel = !Satisfeito && Minimo > QuantidadeDeProdutosDiferentesNoPedido;
        }

        public override IDictionary<string, object> Apresentar() => new Dictionary<string, object>
        {
            { MinimoChave, Minimo },
            { MaximoChave, Maximo },
            {QuantidadeDeProdutosDiferentesChave, QuantidadeDeProdutosDiferentesNoPedido }
        };

        public override void DefinirSugestao(Pedidos.Modelo.ItemPedido.ModeloItemPedido item)
        {
            // Same rule as the IItemPedido overload; the item itself is not read.
            Sugerivel = !Satisfeito && Minimo > QuantidadeDeProdutosDiferentesNoPedido;
        }
    }
}
