/*
 * Filters the increments and discounts applied to an order down to those the collaborator may see,
 * using that collaborator's per-represented-company limits from the gateway. Executar reads both
 * limits, then keeps the negative values as increments and the positive values as discounts, each
 * group only when its limit allows. A null limit counts as unrestricted, so a failed gateway read
 * shows everything. Zero values never appear, and any other failure yields an empty list.
 */
using Core.Colaboradores;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ObterAcrescimosEDescontosPermitidosUsercase
    {
        private readonly IRepresentadaColaboradorGateway _representadaColaboradorGateway;

        public ObterAcrescimosEDescontosPermitidosUsercase(IRepresentadaColaboradorGateway representadaColaboradorGateway)
        {
            _representadaColaboradorGateway = representadaColaboradorGateway;
        }

        /// <summary>
        /// Increments come before discounts in the result. Example: limits (null, 0) with input
        /// [-2, 3, 0] give [-2], since the zero discount limit hides the 3. A null input list makes
        /// Where throw, which lands in the catch.
        /// </summary>
        public List<decimal> Executar(int representadaId, int colaboradorId, List<decimal> acrescimosEDescontosAplicados)
        {
            try
            {
                var (acrescimoMaximo, descontoMaximo) = ObterLimiteDeAcrescimoEDesconto(representadaId, colaboradorId);

                return ObterAcrescimosPermitidos(acrescimoMaximo, acrescimosEDescontosAplicados)
                    .Concat(ObterDescontosPermitidos(descontoMaximo, acrescimosEDescontosAplicados))
                    .ToList();
            }
            catch (Exception)
            {
                return new List<decimal>();
            }
        }

        private (decimal? acrescimoMaximo, decimal? descontoMaximo) ObterLimiteDeAcrescimoEDesconto(int representadaId, int colaboradorId)
        {
            try
            {
                // The tuple is (increment limit, discount limit), and the order matters for the
                // deconstruction in Executar.
                return _representadaColaboradorGateway.ObterLimiteDeAcrescimoEDesconto(representadaId, colaboradorId);
            }
            catch (Exception)
            {
                // Both nulls mean no restriction, so on a gateway error every nonzero value is
                // returned rather than none.
                return (null, null);
            }
        }

        private List<decimal> ObterAcrescimosPermitidos(decimal? acrescimoMaximo, List<decimal> descontosEAcrescimosAplicados)
        {
            // A limit of zero or below hides every increment.
            if (!ExibirAcrescimosDoVendedor(acrescimoMaximo)) return new List<decimal>();

            // Increments are the values below zero in this list.
            return descontosEAcrescimosAplicados.Where(x => x < decimal.Zero).ToList();
        }

        private bool ExibirAcrescimosDoVendedor(decimal? limiteDeAcrescimo)
        {
            if (LimiteSemRestricao(limiteDeAcrescimo)) return true;
            // Only reached with a value, because a null already returned at the previous check, so
            // .Value cannot throw here.
            if (PossuiLimite(limiteDeAcrescimo)) return true;
            return false;
        }

        private bool LimiteSemRestricao(decimal? limiteDeDesconto)
        {
            return !limiteDeDesconto.HasValue;
        }

        private bool PossuiLimite(decimal? limiteDeDesconto)
        {
            return limiteDeDesconto.Value > decimal.Zero;
        }

        private List<decimal> ObterDescontosPermitidos(decimal? descontoMaximo, List<decimal> descontosEAcrescimosAplicados)
        {
            if (!ExibirDescontosDoVendedor(descontoMaximo)) return new List<decimal>();

            // Discounts are the values above zero in this list.
            return descontosEAcrescimosAplicados.Where(x => x > decimal.Zero).ToList();
        }

        private bool ExibirDescontosDoVendedor(decimal? limiteDeDesconto)
        {
            if (LimiteSemRestricao(limiteDeDesconto)) return true;
            if (PossuiLimite(limiteDeDesconto)) return true;
            return false;
        }
    }

    public static class ObterAcrescimosEDescontosPermitidosUsercaseFactory
    {
        public static ObterAcrescimosEDescontosPermitidosUsercase Make()
        {
            return new ObterAcrescimosEDescontosPermitidosUsercase(RepresentadaColaboradorGatewaySQLiteFactory.Make());
        }
    }
}
