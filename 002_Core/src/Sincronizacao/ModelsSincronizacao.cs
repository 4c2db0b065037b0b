/*
 * Keeps a fixed registry of the record types that take part in synchronization with a remote API.
 * Each entry ties one domain type to its relative endpoint path, a display name, a weight, three
 * direction flags, a group, and the delegates that parse, download and save that type. Every entry
 * except the Cliente one leaves QueryParameters unset. The list keeps its declaration order.
 */
using Core.Administrativo.RecursosBeta;
using Core.Agenda;
using Core.Categorias;
using Core.Clientes;
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Clientes.B2B;
using Core.Clientes.CamposExtras;
using Core.Clientes.MotivoBloqueio;
using Core.Clientes.Redes;
using Core.Clientes.Segmentos;
using Core.Clientes.TagDeClientes;
using Core.Clientes.Titulos;
using Core.Colaboradores;
using Core.Colaboradores.Equipes;
using Core.CondicoesDePagamento;
using Core.Configuracoes;
using Core.Contatos;
using Core.Empresas;
using Core.FormasDePagamento;
using Core.Impostos.ConfiguracoesICMSST;
using Core.Impostos.ExcecoesFiscais;
using Core.Impostos.NCMs;
using Core.Infraestrutura.VerificacaoSO;
using Core.Pedidos;
using Core.Pedidos.CamposCustom;
using Core.Pedidos.HistoricosDeStatus;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TiposDePedido;
using Core.PoliticasComerciais;
using Core.Produtos;
using Core.Produtos.Grades;
using Core.Produtos.Grades.V3;
using Core.Representadas;
using Core.Roteirizacao;
using Core.SaldoFlex;
using Core.TabelasDePreco;
using Core.Transportadoras;
using System.Collections.Generic;

namespace Core.Sincronizacao
{
    /// <summary>
    /// Holds no behaviour of its own. Its static field is built once by the type initializer, the
    /// first time the class is used. After that, the same list instance is shared by every caller.
    /// </summary>
    public static class ModelsSincronizacao
    {
        public static readonly List<ModelSincronizacao> Models = new List<ModelSincronizacao>()
        {
            new ModelSincronizacao() { Classe = typeof(Empresa),  Url = "empresa/", Nome = "empresa", Peso = 1f, 
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Empresa>, Baixar = BaixadorDeModels.Baixar<Empresa>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Empresa>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(Colaborador),  Url = "colaboradores/", Nome = "colaboradores", Peso = 2f, 
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Colaborador>, Baixar = BaixadorDeModels.Baixar<Colaborador>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Colaborador>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(InformacoesEmpresa),  Url = "informacoes_empresa/", Nome = "informacoes_empresa", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<InformacoesEmpresa>, Baixar = BaixadorDeModels.Baixar<InformacoesEmpresa>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<InformacoesEmpresa>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(ExcecaoFiscal),  Url = "excecao_fiscal/", Nome = "excecao_fiscal", Peso = 1f,
                SincronizarCompleto = true, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ExcecaoFiscal>, Baixar = BaixadorDeModels.Baixar<ExcecaoFiscal>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ExcecaoFiscal>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(ClienteTabelaPreco),  Url = "clientes_tabela_preco/", Nome = "tabelas de preco", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ClienteTabelaPreco>, Baixar = BaixadorDeModels.Baixar<ClienteTabelaPreco>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ClienteTabelaPreco>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(Cliente),  Url = "clientes/", Nome = "clientes", Peso = 10f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Cliente>, Baixar = BaixadorDeModels.Baixar<Cliente>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Cliente>, Grupo = ModelSincronizacaoGrupo.Cliente,
                QueryParameters = new Dictionary<string, string>() { { "buscar_enderecos_adicionais", "0" } }},

            new ModelSincronizacao() { Classe = typeof(ColaboradorCliente),  Url = "colaboradores_clientes/", Nome = "clientes", Peso = 5f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ColaboradorCliente>, Baixar = BaixadorDeModels.Baixar<ColaboradorCliente>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ColaboradorCliente>, Grupo = ModelSincronizacaoGrupo.Cliente},
            new ModelSincronizacao() { Classe = typeof(Evento),  Url = "agenda/eventos/", Nome = "eventos", Peso = 10f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Evento>, Baixar = BaixadorDeModels.Baixar<Evento>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Evento>, Grupo = ModelSincronizacaoGrupo.Outros},
            
            new ModelSincronizacao() { Classe = typeof(Roteiro),  Url = "agenda/roteiros/", Nome = "roteiro", Peso = 10f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Roteiro>, Baixar = BaixadorDeModels.Baixar<Roteiro>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Roteiro>, Grupo = ModelSincronizacaoGrupo.Outros},
            
            new ModelSincronizacao() { Classe = typeof(Recorrencia),  Url = "agenda/recorrencias/", Nome = "recorrencia", Peso = 10f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Recorrencia>, Baixar = BaixadorDeModels.Baixar<Recorrencia>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Recorrencia>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(Atendimento),  Url = "clientes/atendimentos/", Nome = "atendimentos", Peso = 10f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Atendimento>, Baixar = BaixadorDeModels.Baixar<Atendimento>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Atendimento>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(ResultadoAtendimento), Url = "clientes/resultados-atendimentos/", Nome = "Resultados do Atendimento", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ResultadoAtendimento>, Baixar = BaixadorDeModels.Baixar<ResultadoAtendimento>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ResultadoAtendimento>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(CheckInCheckOut),  Url = "clientes/checkins-checkouts/", Nome = "checkincheckouts", Peso = 10f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<CheckInCheckOut>, Baixar = BaixadorDeModels.Baixar<CheckInCheckOut>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<CheckInCheckOut>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(Representada),  Url = "representadas/", Nome = "representadas", Peso = 2,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Representada>, Baixar = BaixadorDeModels.Baixar<Representada>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Representada>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(RepresentadaColaborador),  Url = "representantes/", Nome = "representadas", Peso = 3f,
                SincronizarCompleto = true, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<RepresentadaColaborador>, Baixar = BaixadorDeModels.Baixar<RepresentadaColaborador>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<RepresentadaColaborador>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(NCM),  Url = "ncm/", Nome = "ncm", Peso = 1,
                SincronizarCompleto = true, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<NCM>, Baixar = BaixadorDeModels.Baixar<NCM>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<NCM>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(Variacao),  Url = "variacao/", Nome = "variacao", Peso = 2f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Variacao>, Baixar = BaixadorDeModels.Baixar<Variacao>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Variacao>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(ItemVariacao), Url = "item-variacao/", Nome = "item variacao", Peso = 2f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ItemVariacao>, Baixar = BaixadorDeModels.Baixar<ItemVariacao>, 
                Salvar = SalvadorDeImagensItemVariacao.Salvar, Grupo = ModelSincronizacaoGrupo.Produto},
            
            new ModelSincronizacao() { Classe = typeof(Produto), Url = "produtos/", Nome = "produtos", Peso = 10,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Produto>, Baixar = BaixadorDeModels.Baixar<Produto>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Produto>, Grupo = ModelSincronizacaoGrupo.Produto },

            new ModelSincronizacao() { Classe = typeof(ProdutoItemVariacao), Url = "produto-item-variacao/", Nome = "produto item variacao", Peso = 2,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ProdutoItemVariacao>, Baixar = BaixadorDeModels.Baixar<ProdutoItemVariacao>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ProdutoItemVariacao>, Grupo = ModelSincronizacaoGrupo.Produto },

            new ModelSincronizacao() { Classe = typeof(ProdutoGradeSnapshot), Url = "produto-grade-snapshot/", Nome = "produto grade snapshot", Peso = 2f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ProdutoGradeSnapshot>, Baixar = BaixadorDeModels.Baixar<ProdutoGradeSnapshot>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ProdutoGradeSnapshot>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(TabelaPreco),  Url = "tabelas_preco/", Nome = "tabelas de preco", Peso = 2f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<TabelaPreco>, Baixar = BaixadorDeModels.Baixar<TabelaPreco>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<TabelaPreco>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(ProdutoTabelaPreco),  Url = "produtos_tabelas_preco/", Nome = "tabelas de preco", Peso = 5f,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ProdutoTabelaPreco>, Baixar = BaixadorDeModels.Baixar<ProdutoTabelaPreco>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ProdutoTabelaPreco>, Grupo = ModelSincronizacaoGrupo.Produto},            

            new ModelSincronizacao() { Classe = typeof(RepresentadaCliente),  Url = "representadas_clientes/", Nome = "representadas clientes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<RepresentadaCliente>, Baixar = BaixadorDeModels.Baixar<RepresentadaCliente>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<RepresentadaCliente>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(Grade),  Url = "grades/", Nome = "grades", Peso = 2f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Grade>, Baixar = BaixadorDeModels.Baixar<Grade>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Grade>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(Transportadora),  Url = "transportadoras/", Nome = "transportadoras", Peso = 2f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Transportadora>, Baixar = BaixadorDeModels.Baixar<Transportadora>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Transportadora>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(CampoCustom),  Url = "campos_custom/", Nome = "configuracoes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<CampoCustom>, Baixar = BaixadorDeModels.Baixar<CampoCustom>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<CampoCustom>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(ConfiguracaoPedido),  Url = "configuracao_pedido/", Nome = "configuracoes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ConfiguracaoPedido>, Baixar = BaixadorDeModels.Baixar<ConfiguracaoPedido>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ConfiguracaoPedido>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(CondicaoPagamento),  Url = "condicoes_pagamento/", Nome = "configuracoes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<CondicaoPagamento>, Baixar = BaixadorDeModels.Baixar<CondicaoPagamento>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<CondicaoPagamento>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(FormaPagamento),  Url = "formas_pagamento/", Nome = "configuracoes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<FormaPagamento>, Baixar = BaixadorDeModels.Baixar<FormaPagamento>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<FormaPagamento>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(ConfiguracaoIntegracao),  Url = "configuracao_integracao/", Nome = "configuracoes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ConfiguracaoIntegracao>, Baixar = BaixadorDeModels.Baixar<ConfiguracaoIntegracao>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ConfiguracaoIntegracao>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(ConfiguracaoRentabilidade),  Url = "configuracao_rentabilidade/", Nome = "configuracaorentabilidade", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ConfiguracaoRentabilidade>, Baixar = BaixadorDeModels.Baixar<ConfiguracaoRentabilidade>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ConfiguracaoRentabilidade>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(TituloVencido),  Url = "titulos_vencidos/", Nome = "titulos_vencidos", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<TituloVencido>, Baixar = BaixadorDeModels.Baixar<TituloVencido>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<TituloVencido>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(ColaboradorTabelaPreco),  Url = "colaboradores_tabela_preco/", Nome = "colaboradores_tabela_preco", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ColaboradorTabelaPreco>, Baixar = BaixadorDeModels.Baixar<ColaboradorTabelaPreco>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ColaboradorTabelaPreco>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(Categoria),  Url = "categorias/", Nome = "categorias", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Categoria>, Baixar = BaixadorDeModels.Baixar<Categoria>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Categoria>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(CategoriaCliente), Url = "categorias_clientes/", Nome = "categorias clientes", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<CategoriaCliente>, Baixar = BaixadorDeModels.Baixar<CategoriaCliente>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<CategoriaCliente>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(CondicaoPagamentoCliente), Url = "condicoes_pagamento_clientes/", Nome = "condicoes pagamento clientes", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<CondicaoPagamentoCliente>, Baixar = BaixadorDeModels.Baixar<CondicaoPagamentoCliente>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<CondicaoPagamentoCliente>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(AcessoRecursoBeta), Url = "acesso_recurso_beta/", Nome = "acesso_recurso_beta", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<AcessoRecursoBeta>, Baixar = BaixadorDeModels.Baixar<AcessoRecursoBeta>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<AcessoRecursoBeta>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(TipoPedido), Url = "pedidos/tipo/", Nome = "tipo_pedido", Peso = 2,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<TipoPedido>, Baixar = BaixadorDeModels.Baixar<TipoPedido>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<TipoPedido>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(PedidoOnline), Url = "pedidos_online/", Nome = "pedidos", Peso = 15,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<PedidoOnline>, Baixar = BaixadorDeModels.Baixar<PedidoOnline>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<PedidoOnline>, Grupo = ModelSincronizacaoGrupo.Pedido},
            
            new ModelSincronizacao() { Classe = typeof(Pedido), Url = "pedidos_online/", Nome = "pedidos", Peso = 15,
                SincronizarCompleto = false, EnviarAlteracoes = true, BuscarAlteracoes = false,
                Parser = JsonParser.Parse<Pedido>, Baixar = BaixadorDeModels.Baixar<Pedido>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Pedido>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(ImagemProduto),  Url = "imagem_produtos/", Nome = "configuracoes", Peso = 4,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ImagemProduto>, Baixar = BaixadorDeModels.Baixar<ImagemProduto>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ImagemProduto>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(ArquivoImagemProduto), Url = "url_imagem_produtos/", Nome = "imagens", Peso = 10,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ArquivoImagemProduto>, Baixar = BaixadorDeModels.Baixar<ArquivoImagemProduto>,
                Salvar = SalvadorDeImagens.Salvar, Grupo = ModelSincronizacaoGrupo.Produto },

            new ModelSincronizacao() { Classe = typeof(ConfiguracaoICMSST), Url = "configuracoes_icms_st/", Nome = "configuracoes_icms_st", Peso = 2,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ConfiguracaoICMSST>, Baixar = BaixadorDeModels.Baixar<ConfiguracaoICMSST>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ConfiguracaoICMSST>, Grupo = ModelSincronizacaoGrupo.Produto},

            new ModelSincronizacao() { Classe = typeof(Politica), Url = "politicas_comerciais/politica/", Nome = "politica", Peso = 2,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Politica>, Baixar = BaixadorDeModels.Baixar<Politica>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Politica>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(Regra), Url = "politicas_comerciais/regra/", Nome = "regra", Peso = 2,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Regra>, Baixar = BaixadorDeModels.Baixar<Regra>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Regra>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(Core.Configuracoes.Configuracoes), Url = "configuracoes/", Nome = "configuracoes", Peso = 2,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Core.Configuracoes.Configuracoes>, Baixar = BaixadorDeModels.Baixar<Core.Configuracoes.Configuracoes>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Core.Configuracoes.Configuracoes>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(SegmentacaoClientes),  Url = "segmentos/", Nome = "segmentos", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<SegmentacaoClientes>, Baixar = BaixadorDeModels.Baixar<SegmentacaoClientes>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<SegmentacaoClientes>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(HistoricoStatusPedido), Url = "pedidos/historico_status_custom/", Nome = "historico_status_custom", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<HistoricoStatusPedido>, Baixar = BaixadorDeModels.Baixar<HistoricoStatusPedido>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<HistoricoStatusPedido>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(Equipe), Url = "equipes/", Nome = "equipes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<Equipe>, Baixar = BaixadorDeModels.Baixar<Equipe>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<Equipe>, Grupo = ModelSincronizacaoGrupo.Outros},

            new ModelSincronizacao() { Classe = typeof(TagDeClientes),  Url = "tags_de_clientes/", Nome = "tags_de_clientes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<TagDeClientes>, Baixar = BaixadorDeModels.Baixar<TagDeClientes>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<TagDeClientes>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(VinculoDeTagDeClientes),  Url = "vinculos_de_tags_de_clientes/", Nome = "vinculo_tags_de_clientes", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<VinculoDeTagDeClientes>, Baixar = BaixadorDeModels.Baixar<VinculoDeTagDeClientes>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<VinculoDeTagDeClientes>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(RedeDeClientes),  Url = "redes/", Nome = "rede_de_clientes", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<RedeDeClientes>, Baixar = BaixadorDeModels.Baixar<RedeDeClientes>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<RedeDeClientes>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(EnderecoAdicional),  Url = "enderecos_adicionais/", Nome = "enderecos_adicionais", Peso = 1,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<EnderecoAdicional>, Baixar = BaixadorDeModels.Baixar<EnderecoAdicional>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<EnderecoAdicional>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(ContaCorrente),  Url = "conta_corrente/", Nome = "conta_corrente", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ContaCorrente>, Baixar = BaixadorDeModels.Baixar<ContaCorrente>, 
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ContaCorrente>, Grupo = ModelSincronizacaoGrupo.Pedido},

            new ModelSincronizacao() { Classe = typeof(ConfiguracaoB2B), Url = "configuracao_b2b/", Nome = "Configuração B2B", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ConfiguracaoB2B>, Baixar = BaixadorDeModels.Baixar<ConfiguracaoB2B>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ConfiguracaoB2B>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(ConfiguracaoVerificacaoSO), Url = "controle-versao-mobile/", Nome = "Controle Versão Mobile", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<ConfiguracaoVerificacaoSO>, Baixar = BaixadorDeModels.Baixar<ConfiguracaoVerificacaoSO>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<ConfiguracaoVerificacaoSO>, Grupo = ModelSincronizacaoGrupo.Outros},
            
            new ModelSincronizacao() { Classe = typeof(MotivoBloqueioCliente), Url = "motivo-bloqueio-cliente/", Nome = "Motivo de Bloqueio de Cliente", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<MotivoBloqueioCliente>, Baixar = BaixadorDeModels.Baixar<MotivoBloqueioCliente>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<MotivoBloqueioCliente>, Grupo = ModelSincronizacaoGrupo.Cliente},

            new ModelSincronizacao() { Classe = typeof(CampoExtraCliente), Url = "campos_custom_cliente/", Nome = "Campos Extras de Cliente", Peso = 1f,
                SincronizarCompleto = false, EnviarAlteracoes = false, BuscarAlteracoes = true,
                Parser = JsonParser.Parse<CampoExtraCliente>, Baixar = BaixadorDeModels.Baixar<CampoExtraCliente>,
                Salvar = SalvadorDeRegistrosDaAPI.Salvar<CampoExtraCliente>, Grupo = ModelSincronizacaoGrupo.Cliente},
        };
    }
}
