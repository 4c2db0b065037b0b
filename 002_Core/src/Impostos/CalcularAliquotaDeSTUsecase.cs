/*
 * Computes an order item's ST rate as a percentage of net price plus IPI plus unit freight, and
 * returns it with the id of the ICMS ST configuration applied. Every outside dependency (feature
 * check, client lookup, configuration lookup by id or by NCM, state and fiscal exception, and
 * rounding) arrives as a delegate through the five-argument constructor. Executar runs early exits
 * first, then CalcularAliquotaDeSt resolves the configuration, derives the unit IPI and picks the
 * MVA or PMC formula from TipoST.
 */
using Core.Administrativo.RecursosBeta;
using Core.Clientes;
using Core.CasasDecimais;
using Core.Impostos.Calculos;
using Core.Impostos.ConfiguracoesICMSST;
using Core.Pedidos;
using Core.Pedidos.Calculos;

namespace Core.Impostos
{
    public class CalcularAliquotaDeSTUsecase
    {
        private readonly TemAcessoAoRecursoDelegate _temAcessoAoRecurso;
        private readonly ObterClientePorIdDelegate _obterClientePorId;
        private readonly ObterConfiguracaoIcmsStPorIdDelegate _obterConfiguracaoIcmsStPorId;
        private readonly ObterConfiguracaoIcmsStDelegate _obterConfiguracaoIcmsSt;
        private readonly ArredondarStDelegate _arredondarSt;
        /// <summary>
        /// Value of PrecoConsideradoNoCalculo that makes the MVA base use the table price instead
        /// of the net price.
        /// </summary>
        public const string TabelaDePrecoConsideradaNoCalculo = "TABELA_DE_PRECO";

        public CalcularAliquotaDeSTUsecase(
            TemAcessoAoRecursoDelegate temAcessoAoRecurso,
            ObterClientePorIdDelegate obterClientePorId,
            ObterConfiguracaoIcmsStPorIdDelegate obterConfiguracaoIcmsStPorId,
            ObterConfiguracaoIcmsStDelegate obterConfiguracaoIcmsSt,
            ArredondarStDelegate arredondarSt)
        {
            _temAcessoAoRecurso = temAcessoAoRecurso;
            _obterClientePorId = obterClientePorId;
            _obterConfiguracaoIcmsStPorId = obterConfiguracaoIcmsStPorId;
            _obterConfiguracaoIcmsSt = obterConfiguracaoIcmsSt;
            _arredondarSt = arredondarSt;
        }

        public delegate bool TemAcessoAoRecursoDelegate(string recursoBeta);
        public delegate ICliente ObterClientePorIdDelegate(int clienteId);
        public delegate IConfiguracaoICMSST ObterConfiguracaoIcmsStPorIdDelegate(int configuracaoIcmsStId);
        public delegate IConfiguracaoICMSST ObterConfiguracaoIcmsStDelegate(int ncmId, string estadoDestino, int? excecaoFiscalId);
        public delegate decimal ArredondarStDelegate(decimal valor);

        public CalcularAliquotaDeSTUsecase()
        {
        }

        public virtual CalculoAliquotaST Executar(IPedido pedido, IItemPedido item, bool recalcular = false)
        {
            return Executar(pedido.ClienteID, item, recalcular);
        }

        public virtual CalculoAliquotaST Executar(int clienteId, IItemPedido item, bool recalcular = false)
        {
            // Without access to the "Configuracao ST" feature, the item's stored ST is only
            // rounded and returned, with no configuration id and no recalculation.
            if (!_temAcessoAoRecurso("Configuracao ST"))
                return new CalculoAliquotaST(_arredondarSt(item.ST.GetValueOrDefault()), null);

            // Unless recalcular is set, an already saved item (ID above zero) whose configuration
            // id is null or 0 keeps rate 0 instead of getting a configuration now.
            if (!recalcular && EhUmItemAlteradoENaoTemConfiguracaoIcmsStVinculada(item.ID, item.ConfiguracaoICMSSTID))
                return new CalculoAliquotaST(0, null);

            // No client means no state for the lookup, so the rate is 0 while the item's current
            // configuration id is kept.
            if (clienteId == 0)
                return new CalculoAliquotaST(0, item.ConfiguracaoICMSSTID);

            return CalcularAliquotaDeSt(
                item.ProdutoPrecoTabela,
                item.PrecoFinal,
                item.ProdutoTipoIPI,
                item.ProdutoIPI,
                clienteId,
                item.ProdutoNcmId,
                recalcular ? null : item.ConfiguracaoICMSSTID,
                item.ValorFreteUnitario);
        }

        private CalculoAliquotaST CalcularAliquotaDeSt(
            decimal precoTabela, 
            decimal precoLiquido,
            string tipoIpi,
            decimal? valorIpi, 
            int clienteId, 
            int? ncmId, 
            int? configuracaoIcmsStId,
            decimal? valorFreteUnitario)
        {
            var cliente = _obterClientePorId(clienteId);
            var configuracaoIcmsSt = ObtemConfiguracaoIcmsSt(configuracaoIcmsStId, ncmId, cliente.Estado, cliente.ExcecaoFiscalID);

            // No configuration found gives rate 0 and echoes the incoming id, which is null when
            // recalculating.
            if (configuracaoIcmsSt == null)
                return new CalculoAliquotaST(0, configuracaoIcmsStId);

            valorIpi = CalcularValorIpi(cliente, precoLiquido, tipoIpi, valorIpi.GetValueOrDefault());
            // Past this point both formulas divide by price plus IPI plus freight; a non-positive
            // price plus IPI ends with rate 0 but keeps the configuration found.
            if (valorIpi + precoLiquido <= 0)
                return new CalculoAliquotaST(0, configuracaoIcmsSt.ID);

            // The match is exact and case-sensitive; any other TipoST, null included, throws
            // TipoDeICMSSTNaoImplementadoException.
            switch (configuracaoIcmsSt.TipoST)
            {
                case "MVA":
                    return new CalculoAliquotaST(CalcularAliquotaStPorMva(precoTabela, precoLiquido, valorIpi, valorFreteUnitario.GetValueOrDefault(), configuracaoIcmsSt), configuracaoIcmsSt.ID);
                case "PMC":
                    return new CalculoAliquotaST(CalcularAliquotaStPorPmc(precoLiquido, valorIpi, valorFreteUnitario.GetValueOrDefault(), configuracaoIcmsSt), configuracaoIcmsSt.ID);
                default:
                    throw new TipoDeICMSSTNaoImplementadoException();
            }
        }

        /// <summary>
        /// True for an item that already has a positive ID but no linked configuration (null or 0);
        /// items with ID 0 or below never match.
        /// </summary>
        private static bool EhUmItemAlteradoENaoTemConfiguracaoIcmsStVinculada(int itemPedidoId, int? configuracaoIcmsst)
        {
            return itemPedidoId > 0
                   && configuracaoIcmsst.GetValueOrDefault() == 0;
        }

        private IConfiguracaoICMSST ObtemConfiguracaoIcmsSt(int? configuracaoIcmsStId, int? ncmId, string clienteEstado, int? clienteExcecaoFiscalId)
        {
            // A null id compares false here, so only a positive id loads that configuration
            // directly, and failures of that lookup are not caught; otherwise a null NCM id is
            // sent as 0.
            if (configuracaoIcmsStId > 0)
                return _obterConfiguracaoIcmsStPorId(configuracaoIcmsStId.Value);

            try
            {
                return _obterConfiguracaoIcmsSt(ncmId.GetValueOrDefault(), clienteEstado, clienteExcecaoFiscalId);
            }
            catch (ConfiguracaoICMSSTInexistenteException)
            {
                return null;
            }
        }

        /// <summary>
        /// Clients with any non-blank Suframa value get zero IPI in the ST base; otherwise
        /// ValorUnitarioDeIpi derives the unit IPI from net price, IPI figure and IPI type.
        /// </summary>
        private static decimal CalcularValorIpi(ICliente cliente, decimal precoLiquido, string tipoIpi, decimal valorIpi)
        {
            if (!string.IsNullOrWhiteSpace(cliente.Suframa))
                return 0;

            return ValorUnitarioDeIpi.Executar(precoLiquido, valorIpi, tipoIpi);
        }

        /// <summary>
        /// Example with net price chosen: net 100, IPI 10, freight 0, MVA 40, ICMSDestino 18,
        /// ICMSCredito 12, no reduction. Base 110 × 1.4 = 154, times 0.18 = 27.72; credit 100 ×
        /// 0.12 = 12; rate (27.72 − 12) / 110 × 100 ≈ 14.29, then rounded.
        /// </summary>
        private decimal CalcularAliquotaStPorMva(
            decimal precoTabela, 
            decimal precoLiquido, 
            decimal? valorIpi, 
            decimal valorFreteUnitario,
            IConfiguracaoICMSST configuracaoIcmsst)
        {
            var precoConsideradoNoCalculo = DeveUsarPrecoDeTabelaNaBaseDeCalculoIcmsSt(configuracaoIcmsst) 
                ? precoTabela 
                : precoLiquido;

            // MVA 40 gives factor 1.4; a null MVA gives 1, leaving the base unchanged.
            decimal mva = (100 + configuracaoIcmsst.ValorMVA.GetValueOrDefault(0))/100;
            decimal precoLiquidoComIpi = precoLiquido + valorIpi.GetValueOrDefault(0);
            decimal precoLiquidoComIpiComValorDoFrete = SomarValorDoFreteAoPrecoLiquidoComIpi(precoLiquidoComIpi, valorFreteUnitario);

            decimal aliquotaInterna = configuracaoIcmsst.ICMSDestino.GetValueOrDefault()/100;
            decimal aliquotaDeInterestadual = configuracaoIcmsst.ICMSCredito.GetValueOrDefault()/100;

            decimal baseIcmsOrigemSemSt = (precoLiquido + valorFreteUnitario) * aliquotaDeInterestadual;
            // ReducaoDeBase is a percentage cut of the MVA base: 20 keeps 80 percent of it before
            // the internal rate applies.
            decimal baseMvaComAliquotaInterna = ((precoConsideradoNoCalculo + valorIpi.GetValueOrDefault(0) + valorFreteUnitario) * mva) * (100 - configuracaoIcmsst.ReducaoDeBase.GetValueOrDefault(0)) / 100 * aliquotaInterna;
            decimal aliquotaCalculada = (baseMvaComAliquotaInterna - baseIcmsOrigemSemSt) / precoLiquidoComIpiComValorDoFrete * 100;

            return _arredondarSt(aliquotaCalculada);
        }

        private bool DeveUsarPrecoDeTabelaNaBaseDeCalculoIcmsSt(IConfiguracaoICMSST configuracaoIcmsst)
        {
            // Null or blank means net price; only the exact text "TABELA_DE_PRECO" selects the
            // table price.
            if (string.IsNullOrWhiteSpace(configuracaoIcmsst.PrecoConsideradoNoCalculo))
                return false;

            return configuracaoIcmsst.PrecoConsideradoNoCalculo == TabelaDePrecoConsideradaNoCalculo;
        }

        /// <summary>
        /// Example: ValorPMC 200, ICMSDestino 18, net 100, ICMSCredito 12, IPI 10, freight 0. ST
        /// value 200 × 0.18 = 36, credit 100 × 0.12 = 12, rate (36 − 12) / 110 × 100 ≈ 21.82, then
        /// rounded; table price and MVA play no part.
        /// </summary>
        private decimal CalcularAliquotaStPorPmc(decimal precoLiquido, decimal? valorIpi, decimal valorFreteUnitario, IConfiguracaoICMSST configuracaoIcmsst)
        {
            decimal precoLiquidoComIpi = precoLiquido + valorIpi.GetValueOrDefault(0);
            decimal precoLiquidoComIpiComValorDoFrete = SomarValorDoFreteAoPrecoLiquidoComIpi(precoLiquidoComIpi, valorFreteUnitario);

            decimal aliquotaInterna = configuracaoIcmsst.ICMSDestino.GetValueOrDefault()/100;
            decimal aliquotaDeInterestadual = configuracaoIcmsst.ICMSCredito.GetValueOrDefault()/100;

            var valorUnitarioST = (configuracaoIcmsst.ValorPMC.GetValueOrDefault() * aliquotaInterna);
            decimal baseIcmsOrigemSemSt = (precoLiquido + valorFreteUnitario) * aliquotaDeInterestadual;

            decimal aliquotaCalculada = (valorUnitarioST - baseIcmsOrigemSemSt) / precoLiquidoComIpiComValorDoFrete * 100;

            return _arredondarSt(aliquotaCalculada);
        }

        private decimal SomarValorDoFreteAoPrecoLiquidoComIpi(decimal precoLiquidoComIpi, decimal valorFreteUnitario)
        {
            return precoLiquidoComIpi + valorFreteUnitario;
        }
    }
}
