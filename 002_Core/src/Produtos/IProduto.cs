/*
 * Declares the product contract used by pricing, stock, tax, dimension and grade code. Read-only
 * members such as PrecoTabela, SaldoEstoqueAjustado and the grade flags are left for
 * implementations to compute, while the rest can be set.
 */
using System.Collections.Generic;
using Core.Infraestrutura;
using Core.Pedidos.Modelo;
using Core.Produtos.Grades;

namespace Core.Produtos
{
    public interface IProduto
    {
        int ID { get; }

        decimal PrecoTabela { get; }

        int? NCMID { get; set; }

        string Nome { get; set; }

        string Codigo { get; set; }

        string Observacao { get; set; }

        string Unidade { get; set; }

        decimal? IPI { get; set; }

        string TipoIPI { get; set; }

        decimal? ST { get; set; }

        string Moeda { get; set; }

        /// <summary>
        /// Get-only, unlike the settable nullable SaldoEstoque below; how it is adjusted is decided
        /// by implementations.
        /// </summary>
        decimal SaldoEstoqueAjustado { get; }

        int RepresentadaID { get; set; }

        int? CategoriaID { get; set; }

        decimal? Comissao { get; set; }

        bool PossuiGradeCorAtiva { get; }

        bool PossuiGradeTamanhoAtiva { get; }

        decimal? Multiplo { get; set; }

        decimal? PesoBruto { get; set; }

        decimal? Altura { get; set; }

        decimal? Largura { get; set; }

        decimal? Comprimento { get; set; }

        bool? PesoDimensoesUnitario { get; set; }

        bool UsaGradeNova();

        List<IGrade> GradesCoresAtivos { get; }

        List<IGrade> GradesTamanhosAtivos { get; }

        string Tipo { get; set; }

        decimal? SaldoEstoque { get; set; }

        /// <summary>
        /// Takes the quantity to sell, so the answer depends on the amount asked for as well as on
        /// the stock fields.
        /// </summary>
        bool SaldoDisponivel(decimal quantidadeVender);

        bool PossuiPesoEDimensoesUnitarias();

        string NomeGrade { get; }

        bool PrecosEspecificos { get; set; }

        VersaoGrade VersaoGrade { get; }

        int? ProdutoAgregadorId { get; set; }
    }

    public enum TipoDaAbaSelecionadaCatalogo
    {
        Reposicao = 1,
        Promocoes = 2,
        Destaques = 3,
        Todos = 0
    }
}
