/*
 * Looks up the digit, decimal and range limits for each known field. Two static tables hold them:
 * a default one and a wider one for users with the beta decimal-places feature. The table is
 * chosen by the caller's flag or by AcessoRecursoBetaServices. Both tables list the same fields,
 * so the choice changes only the limits. A field missing from the table is reported as
 * ConfiguracaoDoCampoNaoEncontradaException instead of KeyNotFoundException.
 */
using Core.Administrativo.RecursosBeta;
using System.Collections.Generic;

namespace Core.CasasDecimais
{
    public static class ObterConfiguracoesDoCampo
    {
        public static ConfiguracoesDoCampo Executar(CamposEnum campo)
        {
            // Feature access is checked on every call, while the tables are built once as static
            // fields.
            var temAcessoAoBetaDeCasasDecimais = AcessoRecursoBetaServices.TemAcessoAoRecursoCasasDecimais();
            return Executar(campo, temAcessoAoBetaDeCasasDecimais);
        }

        /// <summary>
        /// Taking the flag as a parameter lets callers, such as tests, choose the table without the
        /// access check.
        /// </summary>
        public static ConfiguracoesDoCampo Executar(CamposEnum campo, bool tevePermissao)
        {
            Dictionary<CamposEnum, ConfiguracoesDoCampo> configuracoes;
            if (tevePermissao)
                configuracoes = ConfiguracoesComBetaDeCasasDecimais;
            else
                configuracoes = ConfiguracoesPadrao;

            try
            {
                return configuracoes[campo];
            }
            catch (KeyNotFoundException) 
            {
                throw new ConfiguracaoDoCampoNaoEncontradaException(campo);
            }
        }

        /// <summary>
        /// Mostly two decimals. Three arguments keep the given minimum and derive the maximum, so
        /// (8, 2, 0) allows 0 to 999999.99. Two arguments give a symmetric range, so
        /// SaldoDeEstoque's (9, 2) allows -9999999.99 to 9999999.99. Four arguments fix both ends,
        /// so DescontoDePromocao stays within 0 to 99.99 despite its 9 digits.
        /// </summary>
        private static readonly Dictionary<CamposEnum, ConfiguracoesDoCampo> ConfiguracoesPadrao = new() {
            { CamposEnum.PrecoTabela, new ConfiguracoesDoCampo(8, 2, 0) },
            { CamposEnum.PrecoMinimo, new ConfiguracoesDoCampo(8, 2, 0) },
            { CamposEnum.CotacaoMoeda, new ConfiguracoesDoCampo(8, 2, 0.01m) },
            { CamposEnum.PrecoLiquido, new ConfiguracoesDoCampo(9, 2, 0) },
            { CamposEnum.ValorUnitarioComImpostos, new ConfiguracoesDoCampo(18, 9, 0) },
            { CamposEnum.Quantidade, new ConfiguracoesDoCampo(9, 2, 0.01m) },
            { CamposEnum.SaldoDeEstoque, new ConfiguracoesDoCampo(9, 2) },
            { CamposEnum.MovimentacaoDeEstoque, new ConfiguracoesDoCampo(8, 2) },
            { CamposEnum.DescontoDoVendedor, new ConfiguracoesDoCampo(4, 2, 0) },
            { CamposEnum.DescontoDePromocao, new ConfiguracoesDoCampo(9, 2, 0, 99.99m) },
            { CamposEnum.DescontoDePolitica, new ConfiguracoesDoCampo(9, 2, -99999.99m, 99.99m) },
            { CamposEnum.AliquotaIpi, new ConfiguracoesDoCampo(8, 2, 0) },
            { CamposEnum.ValorIpi, new ConfiguracoesDoCampo(8, 2, 0) },
            { CamposEnum.St, new ConfiguracoesDoCampo(8, 2, 0, 100) },
            { CamposEnum.TotalDoPedido, new ConfiguracoesDoCampo(9, 2, 0) },
            { CamposEnum.TotalDoPedidoEmProdutos, new ConfiguracoesDoCampo(18, 9, 0) },
            { CamposEnum.TotalDoItem, new ConfiguracoesDoCampo(9, 2, 0) },
            { CamposEnum.TotalDoItemSemImpostos, new ConfiguracoesDoCampo(9, 2, 0) },
            { CamposEnum.ValorFrete, new ConfiguracoesDoCampo(15, 2, 0) },
            { CamposEnum.ValorFreteUnitario, new ConfiguracoesDoCampo(21, 10, 0) },
            { CamposEnum.TotalSaldoFlex, new ConfiguracoesDoCampo(21, 2) },
        };
        
        /// <summary>
        /// Prices reach ten decimals, for example (21, 10, 0) allows up to 99999999999.9999999999.
        /// Quantity, stock, discounts and IPI reach four. Order and item totals and freight keep
        /// two decimals, and ValorFrete, ValorFreteUnitario and TotalSaldoFlex match the default
        /// table.
        /// </summary>
        private static readonly Dictionary<CamposEnum, ConfiguracoesDoCampo> ConfiguracoesComBetaDeCasasDecimais = new() {
            { CamposEnum.PrecoTabela, new ConfiguracoesDoCampo(21, 10, 0) },
            { CamposEnum.PrecoMinimo, new ConfiguracoesDoCampo(21, 10, 0) },
            { CamposEnum.CotacaoMoeda, new ConfiguracoesDoCampo(21, 10, 0.0000000001m) },
            { CamposEnum.PrecoLiquido, new ConfiguracoesDoCampo(21, 10, 0) },
            { CamposEnum.ValorUnitarioComImpostos, new ConfiguracoesDoCampo(21, 10, 0) },
            { CamposEnum.Quantidade, new ConfiguracoesDoCampo(15, 4, 0.0001m) },
            { CamposEnum.SaldoDeEstoque, new ConfiguracoesDoCampo(15, 4) },
            { CamposEnum.MovimentacaoDeEstoque, new ConfiguracoesDoCampo(15, 4) },
            { CamposEnum.DescontoDoVendedor, new ConfiguracoesDoCampo(7, 4, 0, 99.9999m) },
            { CamposEnum.DescontoDePromocao, new ConfiguracoesDoCampo(9, 4, 0, 99.9999m) },
            { CamposEnum.DescontoDePolitica, new ConfiguracoesDoCampo(9, 4, -99999.9999m, 99.9999m) },
            { CamposEnum.AliquotaIpi, new ConfiguracoesDoCampo(7, 4, 0) },
            { CamposEnum.ValorIpi, new ConfiguracoesDoCampo(15, 4, 0) },
            { CamposEnum.St, new ConfiguracoesDoCampo(8, 4, 0, 100) },
            { CamposEnum.TotalDoPedido, new ConfiguracoesDoCampo(15, 2, 0) },
            { CamposEnum.TotalDoPedidoEmProdutos, new ConfiguracoesDoCampo(15, 2, 0) },
            { CamposEnum.TotalDoItem, new ConfiguracoesDoCampo(15, 2, 0) },
            { CamposEnum.TotalDoItemSemImpostos, new ConfiguracoesDoCampo(15, 2, 0) },
            { CamposEnum.ValorFrete, new ConfiguracoesDoCampo(15, 2, 0) },
            { CamposEnum.ValorFreteUnitario, new ConfiguracoesDoCampo(21, 10, 0) },
            { CamposEnum.TotalSaldoFlex, new ConfiguracoesDoCampo(21, 2) },
        };
    }
}
