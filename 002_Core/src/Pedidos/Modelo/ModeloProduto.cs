/*
 * Immutable product snapshot: the constructor copies each argument into a readonly public field,
 * so the values are fixed once the object is built. The optional trailing parameters default to no
 * grade version, no image path and no color.
 */
namespace Core.Pedidos.Modelo
{
    public class ModeloProduto
    {
        public readonly int Id;
        public readonly string Codigo;
        public readonly string Nome;
        public readonly string Unidade;

        public readonly decimal? Multiplo;

        public readonly bool? PesoDimensoesUnitario;
        public readonly decimal? PesoBruto;

        /// <summary>
        /// Nullable tax and dimension fields keep null apart from zero; nothing here replaces a
        /// missing value with a default.
        /// </summary>
        public readonly decimal? Ipi, AliquotaSt;
        public readonly string TipoIpi;

        public readonly decimal? Altura, Largura, Comprimento;

        /// <summary>
        /// PrecoTabela and Estoque are not nullable, so every product carries a price and a stock
        /// figure, which may be zero.
        /// </summary>
        public readonly decimal PrecoTabela;

        public readonly decimal Estoque;

        public readonly string Tipo;

        public readonly VersaoGrade VersaoGrade;

        public readonly string CaminhoDaImagem;

        public readonly int? ProdutoAgregadorId;

        public readonly bool PrecosEspecificos;

        public readonly string Observacao;

        public readonly string Cor;

        /// <summary>
        /// Arguments map one to one onto fields, with renames: saldoEstoque goes to Estoque,
        /// urlImagemPrincipal to CaminhoDaImagem and corHtml to Cor. The parameters run ipi,
        /// tipoIpi, aliquotaST, while the fields declare Ipi and AliquotaSt together.
        /// </summary>
        public ModeloProduto(int id, string codigo, string nome, string unidade, decimal? multiplo, bool? pesoDimensoesUnitario, decimal? pesoBruto,
            decimal? ipi, string tipoIpi, decimal? aliquotaST, decimal? altura, decimal? largura,
            decimal? comprimento, decimal precoTabela, decimal saldoEstoque, string tipo, int? produtoAgregadorId, bool precosEspecificos, string observacao,
            VersaoGrade versaoGrade = VersaoGrade.Nenhuma, string urlImagemPrincipal = null, string corHtml = null)
        {
            Id = id;
            Codigo = codigo;
            Nome = nome;
            Unidade = unidade;
            Multiplo = multiplo;

            PesoDimensoesUnitario = pesoDimensoesUnitario;
            PesoBruto = pesoBruto;

            Ipi = ipi;
            TipoIpi = tipoIpi;
            AliquotaSt = aliquotaST;

            Altura = altura;
            Largura = largura;
            Comprimento = comprimento;

            PrecoTabela = precoTabela;

            Estoque = saldoEstoque;

            Tipo = tipo;

            ProdutoAgregadorId = produtoAgregadorId;

            VersaoGrade = versaoGrade;

            CaminhoDaImagem = urlImagemPrincipal;

            PrecosEspecificos = precosEspecificos;

            Observacao = observacao;

            Cor = corHtml;
        }
    }
}
