/*
 * Reads one account's orders from the local SQLite database, where device-created orders live in
 * pedidos_pedido and downloaded ones in pedidos_pedidoonline. Listing queries are assembled in a
 * StringBuilder from small SQL fragments, while a parallel argument list collects a value for each
 * ? placeholder. Fragments must therefore be appended in the same order their arguments are added.
 * Visibility depends on the logged-in collaborator read from the session: administrators see every
 * creator, and others see orders created by their team members, or only their own when no team is
 * found. The paginated listing merges both tables with UNION ALL and pages them with a cursor of
 * emission date plus id or number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.CondicoesDePagamento;
using Core.Colaboradores;
using Core.Configuracoes;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Rentabilidade;

namespace Core.Pedidos
{
    public class PedidoGatewaySQLite : IPedidoGateway
    {
        /// <summary>
        /// Row cap used by BuscarPedidos when the caller passes a limit of zero. It is applied to
        /// the offline branch, the online branch and the merged result alike.
        /// </summary>
        public int LimiteDeConsultaParaPedidosOffline { get; set; } = 200;

        /// <summary>
        /// Account id written into every query as the empresa_id filter and reported in the
        /// not-found exceptions.
        /// </summary>
        private readonly int _contaID;
        private readonly ICondicaoPagamentoGateway _condicaoPagamentoGateway;
        private readonly ColaboradorGatewaySQLite _colaboradorGatewaySqlite;
        private readonly IConfiguracoesGateway _configuracoesGateway;

        public PedidoGatewaySQLite(int contaID, ICondicaoPagamentoGateway condicaoPagamentoGateway,
            ColaboradorGatewaySQLite colaboradorGatewaySqlite, IConfiguracoesGateway configuracoesGateway)
        {
            _contaID = contaID;
            _condicaoPagamentoGateway = condicaoPagamentoGateway;
            _colaboradorGatewaySqlite = colaboradorGatewaySqlite;
            _configuracoesGateway = configuracoesGateway;
        }


        public IPedido ObterPorId(int pedidoID)
        {
            return Pedido.BuscarPedidoPorID(pedidoID);
        }

        /// <summary>
        /// Same lookup as ObterPorId, but a null result becomes a PedidoInexistenteException
        /// carrying the order and account ids.
        /// </summary>
        public IPedido ObterPorIdOuExcecao(int pedidoID)
        {
            var pedido = this.ObterPorId(pedidoID);
            
            if (pedido == null)
                throw new PedidoInexistenteException(pedidoID, _contaID);

            return pedido;
        }
        
        /// <summary>
        /// Throws a different exception for an absent order than for an order that exists but has
        /// no profitability configuration linked, so callers can tell the two apart.
        /// </summary>
        public int ObterConfiguracaoDeRentabilidadeID(int pedidoID)
        {
            var pedido = Pedido.BuscarPedidoPorID(pedidoID);
            
            if (pedido == null)
                throw new PedidoInexistenteException(pedidoID, _contaID);

            if (pedido.ConfiguracaoRentabilidadeID == null)
                throw new ConfiguracaoRentabilidadeInexistenteException(_contaID);

            return pedido.ConfiguracaoRentabilidadeID.Value;
        }

        public CondicaoPagamentoPedidoModel ObterUltimaCondicaoPagamentoDoCliente(int clienteId, int representadaId)
        {
            // Each inner query takes the most recent order with a non-empty condition from one
            // table, sorted and limited to one row, and the outer query keeps the newer of the
            // two. Arguments are the account, client and representada ids, given twice, once per
            // branch in placeholder order.
            var condicaoPagamentoPedido = MobileBD.bd.database.FindWithQuery<CondicaoPagamentoPedidoModel>(
                @"SELECT * FROM (SELECT po.cond_pagamento_id Id,
                                                       po.condicao_pagamento Nome,
                                                       po.data_criacao
                                                  FROM pedidos_pedidoonline po
                                                 WHERE po.empresa_id = ?
                                                   AND po.cliente_id = ?
                                                   AND po.representada_id = ?
                                                   AND po.condicao_pagamento != '' 
                                              ORDER BY po.data_criacao DESC 
                                                 LIMIT 1)
                                 UNION ALL
                                 SELECT * FROM (SELECT p.cond_pagamento_id Id,
                                                       p.condicao_pagamento Nome,
                                                       p.data_criacao
                                                  FROM pedidos_pedido p
                                                 WHERE p.empresa_id = ?
                                                   AND p.cliente_id = ?
                                                   AND p.representada_id = ?
                                                   AND p.condicao_pagamento != '' 
                                              ORDER BY p.data_criacao DESC
                                                 LIMIT 1)
                                 ORDER BY data_criacao DESC 
                                 LIMIT 1;",
                _contaID, clienteId, representadaId, _contaID, clienteId, representadaId);

            // No earlier order of this client with this representada has a named payment
            // condition.
            if (condicaoPagamentoPedido == null)
                return null;

            // When the representada has no pre-registered conditions, only the free-text name is
            // reused, so Id stays at its default value.
            if (!_condicaoPagamentoGateway.PossuiCondicoesPreCadastradas(representadaId))
                return new CondicaoPagamentoPedidoModel {Nome = condicaoPagamentoPedido.Nome};

            // An Id of 0 or less, or a condition that fails the checks below, yields null instead
            // of a suggestion.
            if (condicaoPagamentoPedido.Id > 0 && DeveRetornarCondicaoPagamentoPreCadastradaComoUltimaUtilizada(condicaoPagamentoPedido.Id, condicaoPagamentoPedido.Nome, representadaId, clienteId))
                return condicaoPagamentoPedido;

            return null;
        }

        /// <summary>
        /// Accepts the condition only if it still exists, not deleted, under exactly the name the
        /// order saved. When the client has linked conditions, the id must also be among them; an
        /// empty link list puts no restriction on the client. Example: if the order saved id 7
        /// named '30/60' but the catalog now returns '30/60/90' for id 7, the result is false.
        /// </summary>
        private bool DeveRetornarCondicaoPagamentoPreCadastradaComoUltimaUtilizada(int condicaoPagamentoId, string condicaoPagamentoNome, int representadaId, int clienteId)
        {
            var nomeCondicaoPagamento = _condicaoPagamentoGateway.ObterApenasNomeCondicaoDePagamentoNaoExcluidaPorId(condicaoPagamentoId);

            if (string.IsNullOrEmpty(nomeCondicaoPagamento) || nomeCondicaoPagamento != condicaoPagamentoNome)
                return false;

            var condicaoPagamentoVinculadasAoCliente = _condicaoPagamentoGateway.BuscarApenasIdsCondicoesDePagamentoVinculadasAoCliente(representadaId, clienteId).ToList();

            if (condicaoPagamentoVinculadasAoCliente.Any() && !condicaoPagamentoVinculadasAoCliente.Contains(condicaoPagamentoId))
                return false;

            return true;
        }

        /// <summary>
        /// Sums total_saldo_flex over concluded orders of this account that the given collaborator
        /// created and whose id_online is 0.
        /// </summary>
        public decimal ObterSaldoFlexDosPedidosNaoSincronizados(int colaboradorID)
        {
            string sql = $@"
                select sum(total_saldo_flex) as total_saldo_flex
                from pedidos_pedido
                where id_online = 0
                and empresa_id = {_contaID}
                and criador_id = {colaboradorID}
                and status = {(int) StatusDoPedido.Concluido}
                ";

            return MobileBD.bd.database.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Per-client history: no text search, both tables, and the client id switches on the
        /// client-specific creator and representada rules in BuscarPedidos.
        /// </summary>
        public IEnumerable<IPedido> BuscarPedidosDoCliente(int clienteDoPedido, int limiteDeRegistros, DateTime ultimaDataParaPaginacao, int ultimoIdOfflineParaPaginacao, int ultimoIdOnlineParaPaginacao)
        {
            return BuscarPedidos(string.Empty, limiteDeRegistros, FiltroPedidos.Todos, ultimaDataParaPaginacao, ultimoIdOfflineParaPaginacao, ultimoIdOnlineParaPaginacao, clienteDoPedido);
        }

        public IEnumerable<IPedido> BuscarPedidos(string pesquisa, int limite, FiltroPedidos filtroPedidos, DateTime ultimaData, int ultimoIdOffline, int ultimoIdOnline, int? clienteDoPedido = null)
        {
            var sql = new StringBuilder();
            var argumentos = new List<object>();
            var colaboradorLogado = _colaboradorGatewaySqlite.BuscarPorId(Sessao.sessao.ColaboradorId);
            var estaPesquisandoPedidosDeApenasUmCliente = clienteDoPedido.HasValue;
            // Computed once and appended to both branches, so offline and online rows pass the
            // same creator rule.
            var filtroCriadorDoPedido = ObterSqlParaFiltrarCriadorDoPedido(colaboradorLogado, estaPesquisandoPedidosDeApenasUmCliente);

            // The outer column list must name columns that both branches expose under the same
            // alias, including the computed numero_ordenacao used by the final sort.
            sql.Append(@"SELECT p.id,
                                            p.empresa_id,
                                            p.data_criacao,
                                            p.data_emissao,
                                            p.criador_id,
                                            p.status,
                                            p.status_faturamento,
                                            p.id_online,
                                            p.status_b2b,
                                            p.origem,
                                            p.cliente_id,
                                            p.cliente_cnpj,
                                            p.tipo_pedido_id,
                                            p.representada_nome_fantasia,
                                            p.forma_pagamento_id,
                                            p.condicao_pagamento,
                                            p.cond_pagamento_id,
                                            p.contato_nome,
                                            p.contato_id,
                                            p.transportadora_id,
                                            p.transportadora_nome,
                                            p.informacoes_adicionais,
                                            p.numero,
                                            p.total,
                                            p.rentabilidade,
                                            p.configuracao_rentabilidade_id,
                                            p.valor_frete,
                                            p.endereco_entrega_id,
                                            p.endereco_entrega_bairro,
                                            p.endereco_entrega_cep,
                                            p.endereco_entrega_cidade,
                                            p.endereco_entrega_complemento,
                                            p.endereco_entrega_endereco,
                                            p.endereco_entrega_estado,
                                            p.endereco_entrega_numero,
                                            p.representada_id, p.cliente_nome_fantasia, p.cliente_razao_social, p.numero_ordenacao FROM ( ");

            sql.Append(@"SELECT * FROM ( ");

            // Offline branch: client names prefer the current vendas_cliente row and fall back to
            // the copy saved on the order. numero_ordenacao uses the local id while numero is
            // still 0; for example, an order with id 15 and numero 0 sorts as 15.
            sql.Append(@"SELECT p.id,
                                            p.empresa_id,
                                            p.data_criacao,
                                            p.data_emissao,
                                            p.criador_id,
                                            p.status,
                                            p.status_faturamento,
                                            p.id_online,
                                            p.status_b2b,
                                            p.origem,
                                            p.cliente_id,
                                            p.cliente_cnpj,
                                            p.tipo_pedido_id,
                                            p.representada_nome_fantasia,
                                            p.forma_pagamento_id,
                                            p.condicao_pagamento,
                                            p.cond_pagamento_id,
                                            p.contato_nome,
                                            p.contato_id,
                                            p.transportadora_id,
                                            p.transportadora_nome,
                                            p.informacoes_adicionais,
                                            p.numero,
                                            p.total,
                                            p.rentabilidade,
                                            p.configuracao_rentabilidade_id,
                                            p.valor_frete,
                                            p.endereco_entrega_id,
                                            p.endereco_entrega_bairro,
                                            p.endereco_entrega_cep,
                                            p.endereco_entrega_cidade,
                                            p.endereco_entrega_complemento,
                                            p.endereco_entrega_endereco,
                                            p.endereco_entrega_estado,
                                            p.endereco_entrega_numero,
                                            p.representada_id, coalesce(c.nome_fantasia, p.cliente_nome_fantasia) cliente_nome_fantasia,
                                               coalesce(c.razao_social, p.cliente_razao_social) cliente_razao_social, (case when p.numero = 0 then p.id else p.numero end) AS numero_ordenacao FROM pedidos_pedido p LEFT JOIN vendas_cliente c ON c.id = p.cliente_id ");

            // Opens the WHERE clause, so it has to come straight after FROM; every later fragment
            // starts with AND.
            sql.Append(ObterSqlParaRealizarFiltrosPadrao());

            sql.Append(ObterSqlParaIgnorarPedidosOfflineQueJaForamSincronizados(filtroPedidos));

            sql.Append(filtroCriadorDoPedido);

            // Only the per-client listing also restricts non-administrators to representadas they
            // are linked to.
            if (estaPesquisandoPedidosDeApenasUmCliente)
            {
                sql.Append($" AND p.cliente_id = {clienteDoPedido} ");
                sql.Append(ObterSqlParaFiltrarPedidosDeRepresentadaAtivaDoColaborador(colaboradorLogado));
            }

            FiltrarPesquisa(pesquisa, sql, argumentos);

            // Cursor placeholders come after the search ones, matching the order of their
            // arguments in the list.
            sql.Append(ObterSqlParaPaginarPedidosOffline(ultimaData, ultimoIdOffline, argumentos));
            sql.Append(ObterSqlParaOrdenarPedidosOffline());
            // Zero means no limit was given, so the class default applies.
            sql.Append($"LIMIT {(limite == 0 ? LimiteDeConsultaParaPedidosOffline : limite)} ");
            sql.Append(") ");

            if (filtroPedidos == FiltroPedidos.Todos)
            {
                sql.Append("UNION ALL ");
                sql.Append("SELECT * FROM ( ");

                // Online branch with the same columns and aliases, but numero_ordenacao is the
                // order number, and no synchronisation filter is applied to this table.
                sql.Append(@"SELECT p.id,
                                            p.empresa_id,
                                            p.data_criacao,
                                            p.data_emissao,
                                            p.criador_id,
                                            p.status,
                                            p.status_faturamento,
                                            p.id_online,
                                            p.status_b2b,
                                            p.origem,
                                            p.cliente_id,
                                            p.cliente_cnpj,
                                            p.tipo_pedido_id,
                                            p.representada_nome_fantasia,
                                            p.forma_pagamento_id,
                                            p.condicao_pagamento,
                                            p.cond_pagamento_id,
                                            p.contato_nome,
                                            p.contato_id,
                                            p.transportadora_id,
                                            p.transportadora_nome,
                                            p.informacoes_adicionais,
                                            p.numero,
                                            p.total,
                                            p.rentabilidade,
                                            p.configuracao_rentabilidade_id,
                                            p.valor_frete,
                                            p.endereco_entrega_id,
                                            p.endereco_entrega_bairro,
                                            p.endereco_entrega_cep,
                                            p.endereco_entrega_cidade,
                                            p.endereco_entrega_complemento,
                                            p.endereco_entrega_endereco,
                                            p.endereco_entrega_estado,
                                            p.endereco_entrega_numero,
                                            p.representada_id, coalesce(c.nome_fantasia, p.cliente_nome_fantasia) cliente_nome_fantasia,
                                               coalesce(c.razao_social, p.cliente_razao_social) cliente_razao_social, p.numero AS numero_ordenacao FROM pedidos_pedidoonline p LEFT JOIN vendas_cliente c ON c.id = p.cliente_id ");

                sql.Append(ObterSqlParaRealizarFiltrosPadrao());

                sql.Append(filtroCriadorDoPedido);

                if (estaPesquisandoPedidosDeApenasUmCliente)
                {
                    sql.Append($" AND p.cliente_id = {clienteDoPedido} ");
                    sql.Append(ObterSqlParaFiltrarPedidosDeRepresentadaAtivaDoColaborador(colaboradorLogado));
                }

                FiltrarPesquisa(pesquisa, sql, argumentos);

                // The online cursor compares numero rather than id, matching this branch's ORDER
                // BY.
                sql.Append(ObterSqlParaPaginarPedidosOnline(ultimaData, ultimoIdOnline, argumentos));

                sql.Append(ObterSqlParaOrdenarPedidosOnline());
                sql.Append($"LIMIT {(limite == 0 ? LimiteDeConsultaParaPedidosOffline : limite)} ");
                sql.Append(") ");
            }

            // The closing alias p lets the outer column list and ORDER BY reuse the p. prefix.
            sql.Append(") AS p ");
            // numero_ordenacao breaks ties between rows from both tables that share an emission
            // date.
            sql.Append(ObterSqlParaOrdenarPedidosOfflineEOnline());
            sql.Append($"LIMIT {(limite == 0 ? LimiteDeConsultaParaPedidosOffline : limite)} ");

            return MobileBD.bd.database.Query<Pedido>(sql.ToString(), argumentos.ToArray());
        }

        /// <summary>
        /// Counts only device-side orders with id_online = 0. A null status counts budgets and
        /// concluded orders; otherwise it counts that single status. The creator filter is called
        /// without the per-client flag, so the setting for viewing other sellers' orders is not
        /// consulted here.
        /// </summary>
        public int BuscarQuantidade(string pesquisa, StatusDoPedido? status = null)
        {
            var colaboradorLogado = _colaboradorGatewaySqlite.BuscarPorId(Sessao.sessao.ColaboradorId);
            var sql = new StringBuilder();
            var argumentos = new List<object>();

            sql.Append("SELECT COUNT(1) FROM pedidos_pedido p ");

            sql.Append(ObterSqlParaRealizarFiltrosPadrao(status));

            sql.Append(ObterSqlParaIgnorarPedidosOfflineQueJaForamSincronizados(FiltroPedidos.Offline));

            sql.Append(ObterSqlParaFiltrarCriadorDoPedido(colaboradorLogado));

            FiltrarPesquisa(pesquisa, sql, argumentos);

            return MobileBD.bd.database.ExecuteScalar<int>(sql.ToString(), argumentos.ToArray());
        }

        /// <summary>
        /// True when the online table has a row with this id.
        /// </summary>
        public bool VerificarSeOPedidoEstaSincronizado(int pedidoId)
        {
            return MobileBD.bd.database.ExecuteScalar<bool>(
                @"SELECT EXISTS (SELECT 1 
                                                FROM pedidos_pedidoonline 
                                                WHERE id = ?)",
                pedidoId);
        }

        /// <summary>
        /// Non-administrators are limited to orders whose representada is linked to them in
        /// representadas_representadacolaborador. For administrators the fragment becomes a blank,
        /// so the query text still joins correctly.
        /// </summary>
        private static string ObterSqlParaFiltrarPedidosDeRepresentadaAtivaDoColaborador(Colaborador colaboradorLogado)
        {
            string sql = $@" AND EXISTS (SELECT 1
                                  FROM representadas_representadacolaborador
                                 WHERE representadas_representadacolaborador.representada_id = p.representada_id
                                   AND representadas_representadacolaborador.colaborador_id = {colaboradorLogado.ID}) ";

            if (colaboradorLogado.Administrador)
                sql = " ";

            return sql;
        }

        /// <summary>
        /// Earlier emission dates are taken whole; on the last date only lower ids follow, so rows
        /// sharing the last date are not repeated.
        /// </summary>
        private string ObterSqlParaPaginarPedidosOffline(DateTime data, int ultimoId, ICollection<object> argumentos)
        {
            argumentos.Add(data);
            argumentos.Add(data);
            argumentos.Add(ultimoId);
            return $" AND (p.data_emissao < ? OR (p.data_emissao = ? AND p.id < ?)) ";
        }

        /// <summary>
        /// Same cursor scheme as the offline variant, keyed on numero because the online branch
        /// sorts by numero.
        /// </summary>
        private string ObterSqlParaPaginarPedidosOnline(DateTime data, int ultimoId, ICollection<object> argumentos)
        {
            argumentos.Add(data);
            argumentos.Add(data);
            argumentos.Add(ultimoId);
            return $" AND (p.data_emissao < ? OR (p.data_emissao = ? AND p.numero < ?)) ";
        }

        /// <summary>
        /// Returns a blank, meaning no restriction, for administrators. It also returns a blank for
        /// a per-client search when the account configuration lets this collaborator see other
        /// sellers' orders. Otherwise it limits criador_id to team member ids; for example, teams
        /// holding 4 and 9 give AND p.criador_id IN (4, 9).
        /// </summary>
        private string ObterSqlParaFiltrarCriadorDoPedido(Colaborador colaboradorLogado, bool estaPesquisandoPedidosDeApenasUmCliente = false)
        {
            if (colaboradorLogado.Administrador)
                return " ";

            if (estaPesquisandoPedidosDeApenasUmCliente && _configuracoesGateway.ObterConfiguracaoParaVisualizarPedidosDeOutrosVendedoresNoDetalhamentoDoCliente(colaboradorLogado.EmpresaID, colaboradorLogado.ID))
                return " ";

            var colaboradoresIds = ObterColaboradoresIdsDasEquipes(colaboradorLogado);
            return "AND p.criador_id IN (" + string.Join(", ", colaboradoresIds) + ") ";
        }

        /// <summary>
        /// Without a status, the clause covers budgets and concluded orders together.
        /// </summary>
        private string ObterSqlParaRealizarFiltrosPadrao(StatusDoPedido? status = null)
        {
            if(status == null)
            {
               return $@"WHERE p.empresa_id = {this._contaID} 
                AND (p.STATUS = {(int) StatusDoPedido.Orcamento} OR p.STATUS = {(int) StatusDoPedido.Concluido}) ";
            }
            return $@"WHERE p.empresa_id = {this._contaID} 
                AND (p.STATUS = {(int) status}) ";
        }

        private string ObterSqlParaIgnorarPedidosOfflineQueJaForamSincronizados(FiltroPedidos filtroPedidos)
        {
            if (filtroPedidos == FiltroPedidos.Todos)
            {
                return @"AND NOT EXISTS (
		            SELECT NULL
		            FROM pedidos_pedidoonline po
		            WHERE po.id = p.id_online LIMIT 1) ";
            }
            return "AND p.id_online = 0 ";
        }

        private string ObterSqlParaOrdenarPedidosOffline()
        {
            return " ORDER BY p.data_emissao DESC, p.id DESC ";
        }

        private string ObterSqlParaOrdenarPedidosOnline()
        {
            return " ORDER BY p.data_emissao DESC, p.numero DESC ";
        }

        private string ObterSqlParaOrdenarPedidosOfflineEOnline()
        {
            return " ORDER BY p.data_emissao DESC, p.numero_ordenacao DESC ";
        }

        /// <summary>
        /// Reads the offline table with no row limit. The first argument fills the empresa_id
        /// placeholder already in the base query, so search arguments must follow it.
        /// </summary>
        public IEnumerable<IPedido> BuscarPedidosOffline(string pesquisa)
        {
            var colaboradorLogado = _colaboradorGatewaySqlite.BuscarPorId(Sessao.sessao.ColaboradorId);
            var sql = this.ObterBaseDaBuscaDePedido(typeof(Pedido));
            var argumentos = new List<object> { this._contaID };

            this.IgnoraPedidosOfflineQueAindaNaoForamSincronizados(sql);
            this.FiltrarCriadorAPartirDasEquipes(sql, colaboradorLogado);

            FiltrarPesquisa(pesquisa, sql, argumentos);

            this.AdicionarOrdenacaoPorDataDeEmissaoNaBusca(sql);
            
            return MobileBD.bd.database.Query<Pedido>(sql.ToString(), argumentos.ToArray());
        }

        /// <summary>
        /// Queries the online table with the same team, search and ordering rules. A limit of 0
        /// becomes 2000 here, not the class default.
        /// </summary>
        public IEnumerable<IPedido> BuscarPedidosOnline(string pesquisa, int limite)
        {
            var colaboradorLogado = _colaboradorGatewaySqlite.BuscarPorId(Sessao.sessao.ColaboradorId);
            var sql = this.ObterBaseDaBuscaDePedido(typeof(PedidoOnline));
            var argumentos = new List<object> { this._contaID };

            this.FiltrarCriadorAPartirDasEquipes(sql, colaboradorLogado);

            FiltrarPesquisa(pesquisa, sql, argumentos);

            this.AdicionarOrdenacaoPorDataDeEmissaoNaBusca(sql);

            this.LimitaQuantidadeDeRegistros(limite, sql);

            return MobileBD.bd.database.Query<PedidoOnline>(sql.ToString(), argumentos.ToArray());
        }

        /// <summary>
        /// Reads the table name from the type's SQLite Table attribute, so one column list serves
        /// both tables; PedidoOnline maps to pedidos_pedidoonline. A type without that attribute
        /// leaves table null, and reading Name then throws NullReferenceException. Client fields
        /// prefer current vendas_cliente values and fall back to what the order saved.
        /// </summary>
        private StringBuilder ObterBaseDaBuscaDePedido(Type tipo)
        {
            var table = (SQLite.TableAttribute) Attribute.GetCustomAttribute(tipo, typeof(SQLite.TableAttribute));

            return new StringBuilder($@"SELECT p.numero,
                                p.data_criacao,
                                p.status,
                                p.etapa,
                                p.total,
                                p.id_online,
                                p.numero_online,
                                p.cliente_id,
                                coalesce(c.razao_social, p.cliente_razao_social) cliente_razao_social,
                                coalesce(c.nome_fantasia, p.cliente_nome_fantasia) cliente_nome_fantasia,
                                coalesce(c.cnpj, p.cliente_cnpj) cliente_cnpj,
                                coalesce(c.inscricao_estadual, p.cliente_inscricao_estadual) cliente_inscricao_estadual,
                                coalesce(c.suframa, p.cliente_suframa) cliente_suframa,
                                coalesce(c.rua, p.cliente_rua) cliente_rua,
                                coalesce(c.numero, p.cliente_numero) cliente_numero,
                                coalesce(c.complemento, p.cliente_complemento) cliente_complemento,
                                coalesce(c.cep, p.cliente_cep) cliente_cep,
                                coalesce(c.bairro, p.cliente_bairro) cliente_bairro,
                                coalesce(c.cidade, p.cliente_cidade) cliente_cidade,
                                coalesce(c.estado, p.cliente_estado) cliente_estado,
                                p.endereco_entrega_id,
                                p.endereco_entrega_numero,
                                p.endereco_entrega_endereco,
                                p.endereco_entrega_complemento,
                                p.endereco_entrega_estado,
                                p.endereco_entrega_cep,
                                p.endereco_entrega_cidade,
                                p.endereco_entrega_bairro,
                                p.configuracao_rentabilidade_id,
                                p.representada_id,
                                p.representada_razao_social,
                                p.representada_nome_fantasia,
                                p.tipo_pedido_id,
                                p.condicao_pagamento,
                                p.cond_pagamento_id,
                                p.forma_pagamento_id,
                                p.contato_id,
                                p.transportadora_id,
                                p.data_emissao,
                                p.informacoes_adicionais,
                                p.criador_id,
                                p.nota_fiscal,
                                p.empresa_id,
                                p.enviado_representada,
                                p.contato_nome,
                                p.representada_comissao,
                                p.transportadora_nome,
                                p.valor_total_comissao,
                                p.percentual_total_comissao,
                                p.percentual_comissao_empresa,
                                p.valor_comissao_empresa,
                                p.data_ultima_comissao_recebida,
                                p.valor_comissao_recebida,
                                p.valor_total_recebido,
                                p.status_faturamento,
                                p.resumido,
                                p.rentabilidade,
                                p.status_b2b,
                                p.origem,
                                p.politica_pedido_json,
                                p.valor_frete,
                                p.rastreamento,
                                p.total_de_descontos_do_vendedor,
                                p.total_saldo_flex,
                                p.id,
                                p.unique_id,
                                p.ultima_alteracao,
                                p.cadastrado_offline,
                                p.alterado_offline,
                                p.campos_alterados
                FROM {table.Name} p
                LEFT JOIN vendas_cliente c ON c.id = p.cliente_id  
                WHERE p.empresa_id = ?
                  AND (p.STATUS = {(int) StatusDoPedido.Orcamento} OR p.STATUS = {(int) StatusDoPedido.Concluido}) ");
        }

        private void LimitaQuantidadeDeRegistros(int limite, StringBuilder sql)
        {
            sql.Append($" LIMIT {(limite == 0 ? 2000 : limite)} ");
        }

        /// <summary>
        /// Appends nothing for administrators; others get the same id list used by
        /// ObterSqlParaFiltrarCriadorDoPedido.
        /// </summary>
        private void FiltrarCriadorAPartirDasEquipes(StringBuilder sql, Colaborador colaboradorLogado)
        {
            if (colaboradorLogado.Administrador)
            {
                return;
            }

            var colaboradoresIds = ObterColaboradoresIdsDasEquipes(colaboradorLogado);

            sql.Append(" AND p.criador_id IN (" + string.Join(", ", colaboradoresIds) + ") ");
        }

        /// <summary>
        /// Queries the team gateway on every call. When no team member comes back, the list holds
        /// just the logged-in collaborator, so the IN list is never empty.
        /// </summary>
        private List<int> ObterColaboradoresIdsDasEquipes(Colaborador colaboradorLogado)
        {
            var colaboradoresIds = new Colaboradores.Equipes.ObterColaboradoresEquipesUseCase(Colaboradores.Equipes.EquipeGatewaySQLiteFactory.Make()).Executar();
            if (NaoExisteColaboradoresNasEquipes(colaboradoresIds))
            {
                return new List<int> { colaboradorLogado.ID };
            }
            return colaboradoresIds;
        }

        private bool NaoExisteColaboradoresNasEquipes(List<int> colaboradoresIds)
        {
            return !colaboradoresIds.Any();
        }

        /// <summary>
        /// Excludes device rows whose id_online equals the id of an existing online order.
        /// </summary>
        public void IgnoraPedidosOfflineQueAindaNaoForamSincronizados(StringBuilder sql)
        {
            sql.Append(@" AND NOT EXISTS (
		        SELECT NULL
		        FROM pedidos_pedidoonline po
		        WHERE po.id = p.id_online LIMIT 1) ");
        }

        /// <summary>
        /// Each whitespace-separated word adds its own AND group, so every word must match some
        /// column. Split() without separators yields empty words for repeated spaces, and an empty
        /// word produces the pattern '%', which matches any non-null text.
        /// </summary>
        private void FiltrarPesquisa(string pesquisa, StringBuilder sql, ICollection<object> argumentos)
        {
            if (string.IsNullOrWhiteSpace(pesquisa)) return;

            var palavras = pesquisa.Split();
            foreach (var palavra in palavras)
                sql.Append(GerarLikePesquisa(argumentos, palavra));
        }

        private void AdicionarOrdenacaoPorDataDeEmissaoNaBusca(StringBuilder sql)
        {
            // Orders with no emission date, stored empty or as the DateTime.MinValue text, sort as
            // the literal 'now', which ranks above date text. They therefore come first in
            // descending order, and id breaks ties.
            sql.Append(@"
                ORDER BY CASE COALESCE(p.data_emissao, '')
                             WHEN '' THEN 'now'
                             WHEN '0001-01-01 00:00:00' THEN 'now'
                             ELSE p.data_emissao
                         END DESC, p.id DESC ");
        }

        /// <summary>
        /// The eight arguments match the eight LIKE marks in order. Each of the four name columns
        /// is tried both as a whole-field prefix and as a prefix of a later word; for example,
        /// 'silva' matches both 'Silva Ltda' and 'Joao Silva'.
        /// </summary>
        private static string GerarLikePesquisa(ICollection<object> argumentos, string palavra)
        {
            argumentos.Add(palavra + "%");
            argumentos.Add("% " + palavra + "%");
            argumentos.Add(palavra + "%");
            argumentos.Add("% " + palavra + "%");
            argumentos.Add(palavra + "%");
            argumentos.Add("% " + palavra + "%");
            argumentos.Add(palavra + "%");
            argumentos.Add("% " + palavra + "%");

            var condicao = new StringBuilder(@"
                p.cliente_razao_social LIKE ?
                OR p.cliente_razao_social LIKE ?
                OR p.cliente_nome_fantasia LIKE ?
                OR p.cliente_nome_fantasia LIKE ?
                OR p.representada_razao_social LIKE ?
                OR p.representada_razao_social LIKE ?
                OR p.representada_nome_fantasia LIKE ?
                OR p.representada_nome_fantasia LIKE ? ");

            // Integer words also match order numbers by prefix, using the parsed value: '007'
            // becomes 7, so numbers 7, 70 and 712 match. The two extra arguments follow the eight
            // text ones.
            if (PalavraDigitadaNaoForUmNumeroInteiro(palavra, out var numero))
                return $" and ({condicao}) ";

            argumentos.Add(numero + "%");
            argumentos.Add(numero + "%");

            condicao.Append(@"
                    OR p.numero LIKE ?
                    OR p.numero_online LIKE ? ");
            return $" and ({condicao}) ";
        }

        private static bool PalavraDigitadaNaoForUmNumeroInteiro(string palavra, out int numero)
        {
            return !int.TryParse(palavra, out numero);
        }
    }
}
