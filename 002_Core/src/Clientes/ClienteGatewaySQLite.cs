/*
 * Reads and writes clients in the local SQLite database for the logged-in session. Buscar builds
 * raw SQL in a StringBuilder alongside an argument list whose order must match the ? marks in the
 * text. The query is assembled in order: a base query (restricted to clients linked to the user
 * and their team when BloquearClientes applies), then word filters, ordering by nome_ordenavel and
 * id, and a row limit. Paging is keyset-based on that same ordering. Saving and soft deletion go
 * through Cliente.Salvar, which handles the derived columns and the collaborator link.
 */
using Core.Clientes.AbaDados.Models;
using Core.Clientes.NovaEdicaoCliente.Mappers;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Colaboradores;
using Core.Colaboradores.Equipes;
using Core.Infraestrutura;
using static Core.Infraestrutura.Database.MobileBD;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Clientes.MotivoBloqueio;
using Core.Clientes.Titulos;

namespace Core.Clientes
{
    public class ClienteGatewaySQLite : IClienteGateway
    {
        private readonly IColaboradorGateway _colaboradorGateway;
        private readonly IEquipeGateway _equipeGateway;

        /// <summary>
        /// Column list shared by both search queries. Each query appends the titles and
        /// block-description fragments right after it, so the list ends without a comma. The
        /// aliases PrimeiroEmail and PrimeiroTelefone fill the Cliente properties of the same
        /// names.
        /// </summary>
        private const string BaseSqlConsultaGeralDeClientes = @"SELECT DISTINCT c.id,
                                                                                c.nome_fantasia,
                                                                                c.razao_social,
                                                                                c.nome_ordenavel,
                                                                                c.cidade,
                                                                                c.estado,
                                                                                c.cnpj,
                                                                                c.bloqueado,
                                                                                te.email AS 'PrimeiroEmail',
                                                                                tt.numero AS 'PrimeiroTelefone' ";

        public ClienteGatewaySQLite(IColaboradorGateway colaboradorGateway, IEquipeGateway equipeGateway)
        {
            _colaboradorGateway = colaboradorGateway;
            _equipeGateway = equipeGateway;
        }
        
        /// <summary>
        /// Returns null when no row has this ID; only the table columns are read.
        /// </summary>
        public Cliente ObterPorID(int clienteID)
        {
            return bd.database.Table<Cliente>().FirstOrDefault(c => c.ID == clienteID);
        }

        public Cliente ObterClienteCompletoPorID(int clienteId)
        {
            return bd.GetItem<Cliente>(clienteId);
        }

        public IEnumerable<Cliente> Buscar(string pesquisa, DadosPaginacaoConsultaClientes dadosPaginacao = null)
        {
            var consulta = new StringBuilder();
            var argumentos = new List<object>();
            
            // Collaborators with BloquearClientes get the restricted query, which can still widen
            // to all clients depending on their team.
            if (_colaboradorGateway.ObterCampoBloquearClientes(Sessao.sessao.ColaboradorId))
                GerarConsultaParaBuscarSomenteClientesLiberados(consulta, argumentos, dadosPaginacao);
            else
                GerarConsultaParaBuscarTodosOsClientes(consulta, argumentos, dadosPaginacao);
            
            // The search text is normalized like the stored *_pesquisavel columns. Word filters go
            // after the WHERE built above and before ORDER BY and LIMIT, the order SQL requires.
            ClienteGatewaySQLiteConsulta.AdicionarPalavrasPesquisadasAConsulta(PadronizarTextoPesquisavelUseCase.Executar(pesquisa), consulta, argumentos);
            AdicionarOrdenacaoPorNome(consulta);
            // Paged calls return 20 rows per page, and unpaged calls are capped at 500.
            AdicionaLimiteAConsulta(consulta, dadosPaginacao != null);
            return bd.database.Query<Cliente>(consulta.ToString(), argumentos.ToArray());
        }

        private static void AdicionarOrdenacaoPorNome(StringBuilder sql)
        {
            // id breaks ties between equal names, giving the strict order that the keyset cursor
            // relies on.
            sql.Append(" ORDER BY c.nome_ordenavel ASC, c.id ASC ");
        }
        
        private static void AdicionaLimiteAConsulta(StringBuilder sql, bool utilizaPaginacao)
        {
            int limiteDeConsulta = utilizaPaginacao 
                ? 20
                : 500;
               
            sql.Append($" LIMIT {limiteDeConsulta} ");
        }

        private static string GerarCondicionalParaPaginacao()
        {
            // Row-value comparison for keyset paging. After a page ending at name "ACME" with id
            // 42, the next rows have a name after "ACME", or the name "ACME" with an id above 42,
            // so no row is skipped or repeated.
            return $" AND ( c.nome_ordenavel, c.id ) > ( ? , ? ) ";
        }
        private void GerarConsultaParaBuscarSomenteClientesLiberados(StringBuilder sql, 
            List<object> argumentos, 
            DadosPaginacaoConsultaClientes dadosPaginacao)
        {
            var colaboradoresDasEquipesOndeOUsuarioEhResponsavel = _equipeGateway.ObterColaboradoresDasEquipesOndeOUsuarioEhResponsavel()
                .ToList();
            
            var possuiColaboradoresNaoBloqueados = colaboradoresDasEquipesOndeOUsuarioEhResponsavel
                .Any(c => c.Administrador || !c.BloquearClientes);
            
            // A single administrator or unblocked member among these team members is enough to
            // switch to the unrestricted query.
            if (possuiColaboradoresNaoBloqueados)
            {
                GerarConsultaParaBuscarTodosOsClientes(sql, argumentos, dadosPaginacao);
                return;
            }
            
            // The user's own ID is added to the team IDs. Team IDs 5 and 7 with user 3 give "5, 7,
            // 3"; Distinct drops the user if already listed, and an empty team gives "3".
            var idsDosColaboradoresDasEquipesOndeOUsuarioEhResponsavel = colaboradoresDasEquipesOndeOUsuarioEhResponsavel.Select(c => c.ID).ToList();
            idsDosColaboradoresDasEquipesOndeOUsuarioEhResponsavel.Add(Sessao.sessao.ColaboradorId);

            // The IDs are integers, so they are written into the SQL as a literal IN list instead
            // of being bound as arguments.
            var idsDosColaboradores = string.Join(", ", idsDosColaboradoresDasEquipesOndeOUsuarioEhResponsavel.Distinct());
            
            // DISTINCT from the base select matters here: the INNER JOIN yields one row per
            // matching link, so a client linked to two listed collaborators would otherwise appear
            // twice. MIN per client in the e-mail and phone subqueries keeps one row per client,
            // and LEFT JOIN keeps clients that have neither.
            sql.Append($@"{BaseSqlConsultaGeralDeClientes},
            {TitulosGatewaySQLite.ObterTrechoSqlComLogicaParaVerificacaoDeTitulosDoCliente()},
            {MotivoBloqueioClienteGatewaySQLite.ObterSubSelectDescricaoMotivoBloqueioCliente()}
                    FROM vendas_cliente c
                    INNER JOIN vendas_colaboradorcliente cc ON (cc.cliente_id = c.id)
                    LEFT JOIN
                      (SELECT ve.cliente_id AS vecliente_id,
                              MIN(ve.email) AS email
                       FROM vendas_email ve
                       GROUP BY ve.cliente_id) AS te ON te.vecliente_id = c.id
                    LEFT JOIN
                      (SELECT vt.cliente_id AS vtcliente_id,
                              MIN(vt.Numero) AS numero
                       FROM vendas_telefone vt
                       GROUP BY vt.cliente_id) tt ON tt.vtcliente_id = c.id
                    WHERE c.empresa_id = ?
                      AND c.excluido = ?
                      {(dadosPaginacao != null ? GerarCondicionalParaPaginacao() : string.Empty)}
                      AND cc.colaborador_id IN ({idsDosColaboradores})
                      AND cc.liberado = ? ");

            // The base select and joins have no ? marks, so the two DateTime.Today values bind to
            // the inserted fragments and must come first. Next come the company ID, excluido false
            // and the optional page cursor, with liberado true last.
            if(dadosPaginacao == null)
                argumentos.AddRange(new List<object>() { DateTime.Today, DateTime.Today, Sessao.sessao.EmpresaLogada.ID, false, true});
            else
                argumentos.AddRange(new List<object>() { DateTime.Today, DateTime.Today, Sessao.sessao.EmpresaLogada.ID, false , dadosPaginacao.UltimoNomePaginaAnterior, dadosPaginacao.UltimoIdPaginaAnterior, true});
        }

        private void GerarConsultaParaBuscarTodosOsClientes(StringBuilder sql, List<object> argumentos, 
            DadosPaginacaoConsultaClientes dadosPaginacao)
        {
            // Same shape as the restricted query, but without the link join and the collaborator
            // filters.
            sql.Append($@"{BaseSqlConsultaGeralDeClientes},
                {TitulosGatewaySQLite.ObterTrechoSqlComLogicaParaVerificacaoDeTitulosDoCliente()},
                {MotivoBloqueioClienteGatewaySQLite.ObterSubSelectDescricaoMotivoBloqueioCliente()}
                    FROM vendas_cliente AS c
                    LEFT JOIN
                      (SELECT ve.cliente_id AS vecliente_id,
                              MIN(ve.email) AS email
                       FROM vendas_email ve
                       GROUP BY ve.cliente_id) AS te ON te.vecliente_id = c.id
                    LEFT JOIN
                      (SELECT vt.cliente_id AS vtcliente_id,
                              MIN(vt.Numero) AS numero
                       FROM vendas_telefone vt
                       GROUP BY vt.cliente_id) tt ON tt.vtcliente_id = c.id
                    WHERE c.empresa_id = ?
                      AND c.excluido = ? 
                      {(dadosPaginacao != null ? GerarCondicionalParaPaginacao() : string.Empty)} ");
                      
            // Same argument order as the restricted query, minus the final liberado value.
            if(dadosPaginacao == null)
                argumentos.AddRange(new List<object>() { DateTime.Today, DateTime.Today, Sessao.sessao.EmpresaLogada.ID, false});
            else
                argumentos.AddRange(new List<object>() { DateTime.Today, DateTime.Today, Sessao.sessao.EmpresaLogada.ID, false, dadosPaginacao.UltimoNomePaginaAnterior, dadosPaginacao.UltimoIdPaginaAnterior });
        }

        public ClienteAbaDadosModel ObterClienteParaAbaDados(int clienteId)
        {
            // The correlated subselect gives the fiscal exception's name, or null when the client
            // has none.
            string sql = @"SELECT vc.id,
                                vc.cadastrado_offline,
                                vc.nome_fantasia,
                                vc.razao_social,
                                vc.cnpj,
                                vc.bloqueado,
                                vc.motivo_bloqueio_id,
                                vc.rede_id,
                                vc.observacao,
                                vc.rua,
                                vc.numero,
                                vc.bairro,
                                vc.complemento,
                                vc.cep,
                                vc.cidade,
                                vc.estado,
                                vc.inscricao_estadual,
                                vc.suframa,
                                vc.excecao_fiscal_id,
                                (SELECT nome FROM impostos_excecaofiscal ef WHERE ef.id = vc.excecao_fiscal_id) descricao_excecao_fiscal
                           FROM vendas_cliente vc
                          WHERE vc.id = ?";

            // FindWithQuery returns null when no client has this ID.
            return bd.database.FindWithQuery<ClienteAbaDadosModel>(sql, clienteId);
        }

        public EdicaoClienteFormState ObterEdicaoClienteFormState(int clienteId)
        {
            // The names of the fiscal exception, segment and network come from correlated
            // subselects; each is null when its ID is null or matches no row.
            string itemSql = @"SELECT vc.id,
                                vc.empresa_id,
                                vc.tipo,
                                vc.cnpj,
                                vc.razao_social,
                                vc.nome_fantasia,
                                vc.inscricao_estadual,
                                vc.suframa,
                                vc.excecao_fiscal_id,
                                (SELECT nome FROM impostos_excecaofiscal ef WHERE ef.id = vc.excecao_fiscal_id) descricao_excecao_fiscal,
                                vc.segmento_id,
                                (SELECT nome FROM segmento se WHERE se.id = vc.segmento_id) descricao_segmento,
                                vc.rede_id,
                                (SELECT nome FROM rede_de_clientes rc WHERE rc.id = vc.rede_id) descricao_rede,
                                vc.cep,
                                vc.rua,
                                vc.numero,
                                vc.complemento,
                                vc.bairro,
                                vc.cidade,
                                vc.estado,
                                vc.observacao
                           FROM vendas_cliente vc
                          WHERE vc.id = ?";

            return bd.database.FindWithQuery<EdicaoClienteFormState>(itemSql, clienteId);
        }

        public int SalvarCliente(EdicaoClienteFormState formState)
        {
            // An Id above 0 edits the stored client. Otherwise a new Cliente goes through the
            // insert path of Salvar, which sets DataCadastro and possibly the collaborator link.
            var cliente = formState.Id > 0 
                ? ObterClienteCompletoPorID(formState.Id)
                : new Cliente();
            
            ClienteMapper.MapearFormStateParaCliente(cliente, formState);
            
            cliente.Salvar();
            // The ID is read after Salvar, so an insert returns the value the save left on the
            // object.
            return cliente.ID;
        }

        public void ExcluirCliente(int clienteId)
        {
            // Soft delete: the row stays, flagged Excluido, and is written through Salvar like any
            // edit.
            var cliente = ObterClienteCompletoPorID(clienteId);
            cliente.Excluido = true;
            cliente.Salvar();
        }

        /// <summary>
        /// These explicit interface members expose the same lookups, typed as ICliente.
        /// </summary>
        ICliente IClienteGateway.ObterClienteCompletoPorID(int clienteId) => ObterClienteCompletoPorID(clienteId);

        ICliente IClienteGateway.ObterPorID(int clienteId) => ObterPorID(clienteId);
    }
}
