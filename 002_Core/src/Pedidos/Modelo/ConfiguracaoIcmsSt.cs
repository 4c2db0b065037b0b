/*
 * Holds one immutable ICMS-ST configuration (NCM, destination state, ST type, destination and
 * credit ICMS rates, MVA, consumer maximum price, base reduction and which price feeds the base)
 * and turns it into an ST rate for an item. CalcularAliquotaST picks the formula from the ST type
 * string: "MVA" builds the ST base from a price marked up by the MVA, "PMC" uses the fixed
 * consumer maximum price, and any other type yields zero. All rates and percentages are kept as
 * whole percentages, such as 18 for 18%, and divided by 100 inside the formulas. The result is
 * also a percentage of the item's net price plus IPI plus unit freight.
 */
#nullable enable

namespace Core.Pedidos.Modelo
{
    public struct ConfiguracaoIcmsSt : IConfiguracaoIcmsSt
    {
        private readonly int _id;

        public readonly int Id => _id;

        private readonly int _ncmId;
        
        public readonly int NcmId => _ncmId;

        private readonly string _estadoDestino;
        
        private readonly string _tipoDeSt;
        
        public readonly string _tipoSt => _tipoDeSt;

        private readonly decimal _aliquotaIcmsDestino;
        
        public readonly decimal _icmsDestino => _aliquotaIcmsDestino;

        private readonly decimal _aliquotaIcmsCredito;
        
        public readonly decimal _icmsCredito => _aliquotaIcmsCredito;

        private readonly int? _excecaoFiscalId;

        private readonly decimal _percentualMva;
        
        public readonly decimal _valorMva => _percentualMva;

        private readonly decimal _precoMaximoConsumidor;
        
        public readonly decimal _valorPmc => _precoMaximoConsumidor;

        private readonly decimal _percentualReducaoDeBase;
        
        public readonly decimal _reducaoDeBase => _percentualReducaoDeBase;

        private readonly string _precoConsiderado;
        
        public readonly string _precoConsideradoNoCalculo => _precoConsiderado;

        public ConfiguracaoIcmsSt(
            int id,
            string estadoDestino,
            int ncmId,
            string tipoSt,
            decimal icmsDestino, 
            decimal icmsCredito,
            int? excecaoFiscalId,
            decimal valorMva,
            decimal valorPmc,
            decimal reducaoDeBase,
            string precoConsideradoNoCalculo
        )
        {
            _id = id;
            _estadoDestino = estadoDestino;
            _ncmId = ncmId;
            _tipoDeSt = tipoSt;
            _aliquotaIcmsDestino = icmsDestino;
            _aliquotaIcmsCredito = icmsCredito;
            _excecaoFiscalId = excecaoFiscalId;
            _percentualMva = valorMva;
            _precoMaximoConsumidor = valorPmc;
            _percentualReducaoDeBase = reducaoDeBase;
            _precoConsiderado = precoConsideradoNoCalculo;
        }
        
        /// <summary>
        /// Calcula a alíquota ST em percentagem
        /// </summary>
        public decimal CalcularAliquotaST(
            decimal precoTabela,
            decimal precoLiquido,
            decimal valorIpi,
            decimal valorFreteUnitario
        )
        {
            // The match is exact and case-sensitive, so "mva", "Mva" or a null type all fall to
            // the zero branch.
            return _tipoSt switch
            {
                "MVA" => CalcularAliquotaStPorMva(
                    precoTabela,
                    precoLiquido,
                    valorIpi,
                    valorFreteUnitario
                ),
                "PMC" => CalcularAliquotaStPorPmc(
                    precoLiquido,
                    valorIpi,
                    valorFreteUnitario
                ),
                _ => decimal.Zero
            };
        }

        private decimal CalcularAliquotaStPorMva(
            decimal precoTabela,
            decimal precoLiquido,
            decimal valorIpi,
            decimal valorFreteUnitario
        )
        {
            // Only the marked-up base switches to the table price; the own-ICMS credit and the
            // denominator below always use the net price.
            var precoBase = DeveUsarPrecoDeTabelaNaBaseDeCalculoIcmsSt()
                ? precoTabela
                : precoLiquido;

            // Turns the MVA percentage into a multiplier, for example 40 becomes 1.4.
            var valorMvaPercentual = (100 + _valorMva) / 100;
            // Net price plus IPI plus unit freight; if this is zero, decimal division throws
            // DivideByZeroException.
            var denominador = precoLiquido + valorIpi + valorFreteUnitario;
            var icmsDestino = _icmsDestino / 100;
            var icmsCredito = _icmsCredito / 100;
            // The own ICMS is charged on net price plus freight at the credit rate, with IPI left
            // out.
            var valorIcmsPropriaUnitario = (precoLiquido + valorFreteUnitario) * icmsCredito;
            // Example: base 100, net 100, IPI 0, freight 0, MVA 40, reduction 0, destination 18,
            // credit 12 gives 100 × 1.4 = 140, then 140 × 0.18 = 25.2, minus own ICMS 12 = 13.2,
            // and 13.2 / 100 × 100 = 13.2%.
            return ((((precoBase + valorIpi + valorFreteUnitario) * valorMvaPercentual) * (100 - _reducaoDeBase) / 100) * icmsDestino - valorIcmsPropriaUnitario) / denominador * 100;
        }

        private decimal CalcularAliquotaStPorPmc(
            decimal precoLiquido,
            decimal valorIpi,
            decimal valorFreteUnitario
        )
        {
            var denominador = precoLiquido + valorIpi + valorFreteUnitario;
            var icmsDestino = _icmsDestino / 100;
            var icmsCredito = _icmsCredito / 100;
            // This is the destination ICMS on the consumer maximum price, taken per unit and with
            // no MVA or base reduction applied.
            var mvaDestino = _valorPmc * icmsDestino;
            var valorIcmsPropriaUnitario = (precoLiquido + valorFreteUnitario) * icmsCredito;
            
            // Example: PMC 50 and destination 18 give 9; net 30, freight 0 and credit 12 give 3.6;
            // IPI 0 gives a denominator of 30; so (9 − 3.6) / 30 × 100 = 18%.
            return (mvaDestino - valorIcmsPropriaUnitario) / denominador * 100;
        }

        private bool DeveUsarPrecoDeTabelaNaBaseDeCalculoIcmsSt()
        {
            if (string.IsNullOrWhiteSpace(_precoConsideradoNoCalculo))
                return false;

            // The compare is exact and case-sensitive; any value other than "TABELA_DE_PRECO"
            // means the net price is used.
            return _precoConsideradoNoCalculo == "TABELA_DE_PRECO";
        }
    }

}
