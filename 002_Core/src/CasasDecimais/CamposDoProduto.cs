namespace Core.CasasDecimais
{
    public static class CamposDoProduto
    {
        public static AliquotaIpi AliquotaIpi = new AliquotaIpi();
        public static ValorIpi ValorIpi = new ValorIpi();
        public static St St = new St();
        public static PrecoTabela PrecoTabela = new PrecoTabela();
        public static SaldoDeEstoque SaldoDeEstoque = new SaldoDeEstoque();
        public static MovimentacaoDeEstoque MovimentacaoDeEstoque = new MovimentacaoDeEstoque();
    }

    /// <summary>
    /// Utilizado para validar e arredondar a Alíquota do IPI no Produto.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.AliquotaIpi"/>.
    /// </remarks>
    public class AliquotaIpi : CampoBasePorcentagem
    {
        protected override CamposEnum Campo => CamposEnum.AliquotaIpi;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o valor de IPI no Produto.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.ValorIpi"/>.
    /// </remarks>
    public class ValorIpi : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.ValorIpi;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o ST no Produto.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.St"/>.
    /// </remarks>
    public class St : CampoBasePorcentagem
    {
        protected override CamposEnum Campo => CamposEnum.St;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Preço de Tabela no Produto.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.PrecoTabela"/>.
    /// </remarks>
    public class PrecoTabela : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.PrecoTabela;
    }

    /// <summary>
    /// Utilizado para validar e arredondar Saldo de Estoque no Produto.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.SaldoDeEstoque"/>.
    /// </remarks>
    public class SaldoDeEstoque : CampoBase
    {
        protected override CamposEnum Campo => CamposEnum.SaldoDeEstoque;
    }

    /// <summary>
    /// Utilizado para validar e arredondar Movimentação de Estoque no Produto.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.MovimentacaoDeEstoque"/>.
    /// </remarks>
    public class MovimentacaoDeEstoque : CampoBase
    {
        protected override CamposEnum Campo => CamposEnum.MovimentacaoDeEstoque;
    }
}
