/*
 * Plain in-memory implementation of IProduto that is filled through a constructor whose parameters
 * all have defaults, so callers pass only what they know. ID, price, image, adjusted stock, grade
 * flags, grade name and grade version are get-only and fixed at construction; the other properties
 * can be changed later. Two IProduto methods are not supported and throw.
 */
using Core.Pedidos.Modelo;
using Core.Produtos.Grades;
using System;
using System.Collections.Generic;

namespace Core.Produtos
{
    public class ProdutoStruct : IProduto
    {
        /// <summary>
        /// Starts as the simple-product code. The constructor never sets it, so callers change it
        /// afterwards when needed.
        /// </summary>
        public string Tipo { get; set; } = TipoProdutoEnum.Simples;

        /// <summary>
        /// Strings default to empty, not null, and nullable numbers default to null. Tipo,
        /// SaldoEstoque, PrecosEspecificos and the grade lists have no parameter.
        /// </summary>
        public ProdutoStruct(int id = default,
                             decimal precoTabela = default,
                             int? ncmId = default,
                             string imagemPrincipal = "",
                             string nome = "",
                             string nomeGrade = "",
                             string codigo = "",
                             string observacao = "",
                             string unidade = "",
                             decimal? ipi = default,
                             string tipoIpi = "",
                             decimal? st = default,
                             string moeda = "",
                             decimal saldoEstoqueAjustado = default,
                             int representadaId = default,
                             decimal? comissao = default,
                             bool possuiGradeCorAtiva = default,
                             bool possuiGradeTamanhoAtiva = default,
                             int? categoriaId = default,
                             decimal? multiplo = default,
                             decimal? pesoBruto = default,
                             decimal? altura = default,
                             decimal? largura = default,
                             decimal? comprimento = default,
                             bool? pesoDimensoesUnitario = default,
                             int? produtoAgregadorId = default,
                             VersaoGrade versaoGrade = VersaoGrade.Nenhuma)
        {
            ID = id;
            PrecoTabela = precoTabela;
            NCMID = ncmId;
            ImagemPrincipal = imagemPrincipal;
            Nome = nome;
            NomeGrade = nomeGrade;
            Codigo = codigo;
            Observacao = observacao;
            Unidade = unidade;
            IPI = ipi;
            TipoIPI = tipoIpi;
            ST = st;
            Moeda = moeda;
            SaldoEstoqueAjustado = saldoEstoqueAjustado;
            RepresentadaID = representadaId;
            CategoriaID = categoriaId;
            Comissao = comissao;
            PossuiGradeCorAtiva = possuiGradeCorAtiva;
            PossuiGradeTamanhoAtiva = possuiGradeTamanhoAtiva;
            Multiplo = multiplo;
            PesoBruto = pesoBruto;
            Altura = altura;
            Largura = largura;
            Comprimento = comprimento;
            PesoDimensoesUnitario = pesoDimensoesUnitario;
            ProdutoAgregadorId = produtoAgregadorId;
            VersaoGrade = versaoGrade;
        }

        /// <summary>
        /// Get-only properties such as this one can be set only by the constructor.
        /// </summary>
        public int ID { get; }

        public decimal PrecoTabela { get; }

        public int? NCMID { get; set; }

        public string ImagemPrincipal { get; }

        public string Nome { get; set; }
        public string Codigo { get; set; }

        public string Observacao { get; set; }

        public string Unidade { get; set; }

        public decimal? IPI { get; set; }

        public string TipoIPI { get; set; }

        public decimal? ST { get; set; }

        public string Moeda { get; set; }

        public decimal SaldoEstoqueAjustado { get; }

        public int RepresentadaID { get; set; }

        public int? CategoriaID { get; set; }

        public decimal? Comissao { get; set; }

        public bool PossuiGradeCorAtiva { get; }

        public bool PossuiGradeTamanhoAtiva { get; }

        public string NomeGrade { get; }

        public decimal? Multiplo { get; set; }

        public decimal? PesoBruto { get; set; }
        public decimal? Altura { get; set; }
        public decimal? Largura { get; set; }
        public decimal? Comprimento { get; set; }

        public bool? PesoDimensoesUnitario { get; set; }

        /// <summary>
        /// A null flag counts as unitary weight and dimensions, so only an explicit false returns
        /// false.
        /// </summary>
        public bool PossuiPesoEDimensoesUnitarias() => PesoDimensoesUnitario ?? true;

        /// <summary>
        /// Every call throws NotSupportedException; SaldoDisponivel below does the same.
        /// </summary>
        public bool UsaGradeNova()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This property and GradesTamanhosAtivos are get-only, have no initializer and are not set
        /// by the constructor, so both are always null.
        /// </summary>
        public List<IGrade> GradesCoresAtivos { get; }

        public List<IGrade> GradesTamanhosAtivos { get; }

        /// <summary>
        /// Can only be set after construction and is separate from SaldoEstoqueAjustado.
        /// </summary>
        public decimal? SaldoEstoque { get; set; }

        public bool SaldoDisponivel(decimal quantidadeVender)
        {
            throw new NotSupportedException();
        }

        public bool PrecosEspecificos { get; set; }

        public VersaoGrade VersaoGrade { get; }

        public int? ProdutoAgregadorId { get; set; }
    }
}
