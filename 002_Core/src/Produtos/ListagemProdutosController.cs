/*
 * Product listing controller for one representada that searches through the logged-in company's
 * product gateway, always ordered by code and name. Adding is granted only to an administrator
 * collaborator, and only if any integration configuration present also allows product
 * registration; editing is never allowed. The last non-blank search text is kept so later
 * paginated calls reuse it, and callers can read, clear or restore it.
 */
using System;
using System.Collections.Generic;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Utils;
using Core.Representadas;

namespace Core.Produtos
{
    public class ListagemProdutosController : ListagemController<Produto>
    {
        Representada Representada;
        IProdutoGateway ProdutoGateway;
        protected int LimiteDeRegistros;
        string _pesquisaProduto;
        Colaborador _colaborador;
        
        public ListagemProdutosController(IDeviceContext context, Representada representada, int limiteDeRegistros = 0) : base(context)
        {
            Representada = representada;
            LimiteDeRegistros = limiteDeRegistros;

            ProdutoGateway = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            // The collaborator is looked up once here; a null result is logged rather than thrown,
            // and PermiteAdicionar then returns false.
            _colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            
            if (_colaborador == null)
            {
                DevLogGateway.LogarErro(new Exception($"Colaborador nulo ao chamar construtor de ListagemProdutosController; Colaborador: {Sessao.sessao.ColaboradorId}"));
            }
        }

        public override IEnumerable<Produto> BuscarRegistros(string pesquisa, TipoPesquisa opcaoPesquisa)
        {
            // opcaoPesquisa is ignored, and the stored paginated search text is not used or
            // changed by this path.
            return ProdutoGateway.Buscar(Representada,
                                         pesquisa, null,
                                         OrdenacaoDeProdutos.PorCodigoENomeDoProduto,
                                         LimiteDeRegistros, 0, 0);
        }

        public override bool PermiteAdicionar()
        {    
            if (_colaborador == null) return false;
            // The result is true only when the collaborator is an administrator and, if an
            // integration configuration exists, its CadastrarProdutos is also true.
            bool permite = _colaborador.Administrador;
            // Se possui uma configuração de integração (ocorre por requisição na representada), ele verifica suas configurações tbm, caso contrario apenas verifica as permissões do usuário.
            if(Sessao.sessao.ConfiguracaoIntegracao != null)
            {
                permite &= Sessao.sessao.ConfiguracaoIntegracao.CadastrarProdutos;
            }
            permite &= _colaborador.Administrador;
            
            return permite;
        }

        public override bool PermiteEditar()
        {
            return false;
        }

        /// <summary>
        /// opcaoPesquisa is not used; paging depends only on the remembered text and paginaAtual.
        /// </summary>
        public IEnumerable<Produto> BuscarRegistrosPaginado(string pesquisa, TipoPesquisa opcaoPesquisa = TipoPesquisa.Tipo0, int paginaAtual = 0)
        {
            // A null or blank search does not clear the remembered text, so paging with no text
            // keeps filtering by the last term until LimparPesquisaDeProduto is called.
            if (!String.IsNullOrWhiteSpace(pesquisa))
            {
                _pesquisaProduto = pesquisa;
            }

            // Pages have a fixed size of 15, and 0 is passed where BuscarRegistros passes
            // LimiteDeRegistros.
            return ProdutoGateway.Buscar(Representada,
                                         _pesquisaProduto, null,
                                         OrdenacaoDeProdutos.PorCodigoENomeDoProduto, 0, paginaAtual, 15);
        }

        public void LimparPesquisaDeProduto()
        {
            _pesquisaProduto = string.Empty;
        }

        public string Pesquisa => _pesquisaProduto;

        /// <summary>
        /// Accepts any value, including null or blank, without the blank check that
        /// BuscarRegistrosPaginado applies.
        /// </summary>
        public void RestaurarEstadoDaPesquisa(string pesquisaAnterior)
        {
            _pesquisaProduto = pesquisaAnterior;
        }
    }
}
