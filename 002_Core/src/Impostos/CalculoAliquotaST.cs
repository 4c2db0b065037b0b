/*
 * Pairs an ST rate with the id of the configuration used; as a Tuple it compares by both values,
 * and a null or zero id counts as none.
 */
using System;

namespace Core.Impostos
{
    public class CalculoAliquotaST : Tuple<decimal, int?>
    {
        public CalculoAliquotaST(decimal aliquotaST, int? configuracaoICMSSTID) : base(aliquotaST, configuracaoICMSSTID)
        {
        }

        public decimal AliquotaST => Item1;
        public int? ConfiguracaoICMSSTID => Item2;
        public bool PossuiConfiguracaoDeIcmsSt => ConfiguracaoICMSSTID.GetValueOrDefault() > 0;
    }
}
