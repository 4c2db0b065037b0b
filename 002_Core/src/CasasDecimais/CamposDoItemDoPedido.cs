using Core.SaldoFlex;
using Core.SaldoFlex.Usecases;

namespace Core.CasasDecimais
{
    public static class CamposDoItemDoPedido
    {
        public static DescontoDoVendedor DescontoDoVendedor = new DescontoDoVendedor();
        public static DescontoDePromocao DescontoDePromocao = new DescontoDePromocao();
        public static DescontoDePolitica DescontoDePolitica = new DescontoDePolitica();
        public static ValorUnitarioComImpostos ValorUnitarioComImpostos = new ValorUnitarioComImpostos();
        public static PrecoLiquido PrecoLiquido = new PrecoLiquido();
        public static CotacaoMoeda CotacaoMoeda = new CotacaoMoeda();
        public static Quantidade Quantidade = new Quantidade();
        public static TotalDoItem TotalDoItem = new TotalDoItem();
        public static TotalDoItemSemImpostos TotalDoItemSemImpostos = new TotalDoItemSemImpostos();
        public static ValorFreteUnitario ValorFreteUnitario = new ValorFreteUnitario();
        public static TotalSaldoFlex TotalDeDescontosDoVendedor = new TotalSaldoFlex();
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Desconto do vendedor do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.DescontoDoVendedor"/>.
    /// </remarks>
    public class DescontoDoVendedor : CampoBasePorcentagem
    {
        protected override CamposEnum Campo => CamposEnum.DescontoDoVendedor;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Desconto de promoção do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.DescontoDePromocao"/>.
    /// </remarks>
    public class DescontoDePromocao : CampoBasePorcentagem
    {
        protected override CamposEnum Campo => CamposEnum.DescontoDePromocao;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Desconto de política do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.DescontoDePolitica"/>.
    /// </remarks>
    public class DescontoDePolitica : CampoBasePorcentagem
    {
        protected override CamposEnum Campo => CamposEnum.DescontoDePolitica;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Valor Unitário com Impostos do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.ValorUnitarioComImpostos"/>.
    /// </remarks>
    public class ValorUnitarioComImpostos : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.ValorUnitarioComImpostos;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Cotação da moeda do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.CotacaoMoeda"/>.
    /// </remarks>
    public class CotacaoMoeda : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.CotacaoMoeda;
    }

    /// <summary>
    /// Utilizado para validar e arredondar a Quantidade do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.Quantidade"/>.
    /// </remarks>
    public class Quantidade : CampoBase
    {
        protected override CamposEnum Campo => CamposEnum.Quantidade;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Preço Líquido do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.PrecoLiquido"/>.
    /// </remarks>
    public class PrecoLiquido : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.PrecoLiquido;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Total de Itens.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.TotalDoItem"/>.
    /// </remarks>
    public class TotalDoItem : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.TotalDoItem;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Total do Item do Pedido Sem Impostos.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.TotalDoItemSemImpostos"/>.
    /// </remarks>
    public class TotalDoItemSemImpostos : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.TotalDoItemSemImpostos;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Valor Frete Unitário do Item do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.ValorFreteUnitario"/>.
    /// </remarks>
    public class ValorFreteUnitario : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.ValorFreteUnitario;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o total de desconto do vendedor.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.TotalSaldoFlex"/>.
    /// </remarks>
    public class TotalSaldoFlex : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.TotalSaldoFlex;

        /// <summary>
        /// Credit is shown with an explicit "+". Other states rely on the value's own sign, which
        /// is moved before the currency symbol.
        /// </summary>
        public string ApresentarTotalSaldoFlexComMoedaESinal(decimal valor, string moeda)
        {
            var estadoDoSaldoFlex = ObterEstadoDoTotalSaldoFlexUsecase.Executar(valor);

            if (estadoDoSaldoFlex == EstadoSaldoFlex.Credito)
            {
                return $"+ {ApresentarComMoeda(valor, moeda)}";
            }

            return ApresentarComMoeda(valor, moeda);
        }
    }
}
