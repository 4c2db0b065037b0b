/*
 * Reads attendances from the SQLite table clientes_atendimento. ObterRealizados builds one raw SQL
 * query that merges non-deleted attendances with realized agenda events that have no client. It
 * applies the agenda filter to both halves, then sorts and pages the combined rows into
 * ItemRealizado. Each private helper returns a SQL fragment, and any named parameter that fragment
 * uses is added to the shared dictionary at the same moment, so the text and the parameters stay
 * in step. A separate extension class applies similar filters, ordering and paging to a TableQuery
 * of Atendimento.
 */
using System;
using System.Collections.Generic;
using Core.Infraestrutura;
using System.Linq.Expressions;
using Core.Agenda;
using Core.Agenda.Gateways;
using Core.Infraestrutura.Database;
using Core.Roteirizacao.Gateways;
using SQLite;

namespace Core.Clientes.Atendimentos
{
    public class AtendimentoGatewaySQLite: Gateway<Atendimento>
    {
        private AtendimentoGatewaySQLite() : base() { }
        public static AtendimentoGatewaySQLite Make() => new AtendimentoGatewaySQLite();


        /// <summary>
        /// Finds the attendance created from this event in this company through the base Obter.
        /// Rows with Excluido set are never matched.
        /// </summary>
        public Atendimento ObterPorEvento(int empresaId, int eventoId)
        {
            return this.Obter(atendimento => atendimento.EventoId == eventoId && 
                                             atendimento.EmpresaId == empresaId &&
                                         atendimento.Excluido == false);
        }

        public List<ItemRealizado> ObterRealizados(int empresaId, Paginacao paginacao, FiltroDaAgenda filtro)
        {
            // The dictionary must exist before the SQL text is built, because the interpolated
            // helper calls add their parameters to it while the string is being formed.
            var consultaParams = new Dictionary<string, object> { { "@empresa_id", empresaId } };

            // The entidade column tags each row with its source. Event rows have no result or
            // description, so they fill those columns with null and '', which keeps the column
            // count and order equal to the first SELECT as UNION ALL requires. Rows sort newest
            // first only in the client detail view, and equal dates put the lower entidade first.
            // LIMIT and OFFSET apply after the union, so paging spans both sources: Tamanho 20
            // with Indice 40 skips the first 40 merged rows and returns the next 20.
            var consultaSql = $@"
select * from 
(
    SELECT 
           {(int)ItemRealizadoEntidade.Atendimento} as entidade, 
           id,
           cliente_id,
           colaborador_id,
           tipo,
           motivo,
           resultado_id,
           descricao,
           data_inicio as data
    FROM 
         clientes_atendimento
    WHERE
            empresa_id = {"@empresa_id"}
        AND excluido = 0
        {FiltrarDataInicio(filtro, consultaParams)}
        {FiltrarDataFim(filtro, consultaParams)}
        {FiltrarClientes(filtro)}
        {FiltrarPorResponsavel(filtro)}
        {FiltrarMeioDeContato(filtro, consultaParams)}
        {FiltrarAtendimentosQuePossuemRecorrencia(filtro)}
    UNION ALL
    SELECT 
           {(int)ItemRealizadoEntidade.Evento} as entidade, 
           id,
           cliente_id,
           colaborador_id,
           tipo,
           descricao as motivo,
           null as resultado_id,
           '' as descricao,
           data_evento as data
    FROM 
         agenda_evento
    WHERE
          empresa_id = {"@empresa_id"}
      AND excluido = 0
      AND realizado = 1
      AND cliente_id is null
        {EventoGateway.FiltrarDataInicio(filtro, consultaParams)}
        {EventoGateway.FiltrarDataFim(filtro, consultaParams)}
        {EventoGateway.FiltrarClientes(filtro)}
        {EventoGateway.FiltrarPorResponsavel(filtro)}
        {EventoGateway.FiltrarMeioDeContato(filtro, consultaParams)}
        {EventoGateway.FiltrarRoteiro(filtro)}
) as dados
ORDER by dados.data {(filtro.ContextoDeExibicao == Agenda.UI.ContextoDeExibicaoDaAgenda.DetalheCliente ? "DESC" : "ASC")}, dados.entidade ASC
LIMIT {paginacao.Tamanho} OFFSET {paginacao.Indice}
";
            return this.Pesquisar<ItemRealizado>(consultaSql, consultaParams);
        }

        /// <summary>
        /// The filter start is compared with data_fim, not data_inicio. An attendance that began
        /// before the start but ended inside the range still appears.
        /// </summary>
        private static string FiltrarDataInicio(FiltroDaAgenda filtro, Dictionary<string, object> consultaParams)
        {
            if (filtro.DataInicio == null) return string.Empty;
            consultaParams.Add("@data_inicio_atendimento", filtro.DataInicio.Value);
            return " AND data_fim >= @data_inicio_atendimento ";
        }

        /// <summary>
        /// The end moves to the next midnight and is compared with &lt;, so the whole last day
        /// counts. A DataFim of day D at 15:30 becomes day D+1 at 00:00, which keeps an attendance
        /// ending at 23:59 on day D.
        /// </summary>
        private static string FiltrarDataFim(FiltroDaAgenda filtro, Dictionary<string, object> consultaParams)
        {
            if (filtro.DataFim == null) return string.Empty;
            var dataFimFormatada = filtro.DataFim.Value.Date.AddDays(1);
            consultaParams.Add("@data_fim_atendimento", dataFimFormatada);
            return " AND data_fim < @data_fim_atendimento ";
        }

        /// <summary>
        /// The ids are written into the SQL text rather than passed as parameters. For example, ids
        /// 3 and 7 give "AND cliente_id IN (3,7)". A null or empty list adds no condition.
        /// </summary>
        private static string FiltrarClientes(FiltroDaAgenda filtro)
        {
            if (filtro.IdDosClientes == null || IEnumerable_None.None(filtro.IdDosClientes)) return string.Empty;
            return " AND cliente_id IN (" + string.Join(",", filtro.IdDosClientes) + ")";
        }

        /// <summary>
        /// Works the same way as the client filter, but against colaborador_id.
        /// </summary>
        private static string FiltrarPorResponsavel(FiltroDaAgenda filtro)
        {
            if (filtro.IdDosResponsaveis == null || IEnumerable_None.None(filtro.IdDosResponsaveis)) return string.Empty;
            return " AND colaborador_id IN (" + string.Join(",", filtro.IdDosResponsaveis) + ")";
        }

        /// <summary>
        /// The contact-type enum is stored as its int value, so the int is compared with the tipo
        /// column.
        /// </summary>
        private static string FiltrarMeioDeContato(FiltroDaAgenda filtro, Dictionary<string, object> consultaParams)
        {
            if (filtro.MeioDeContato == null) return string.Empty;
            consultaParams.Add("@tipo_atendimento", (int)filtro.MeioDeContato);
            return " AND tipo = @tipo_atendimento ";
        }

        /// <summary>
        /// An IdRoteiro of 0, or a route that cannot be found, adds no condition. Otherwise the
        /// route is read through a new gateway, and its recurrence id is written into the SQL text.
        /// Only attendances that have a matching agenda_evento row with that recurrence are kept.
        /// </summary>
        private string FiltrarAtendimentosQuePossuemRecorrencia(FiltroDaAgenda filtro)
        {
            if (filtro.IdRoteiro == 0) return string.Empty;
            var roteiro = RoteiroGatewayFactory.Make().ObterPorId(filtro.IdRoteiro);
            if (roteiro == null) return string.Empty;

            return $" AND exists (select 1 FROM agenda_evento WHERE id=evento_id AND recorrencia_id={roteiro.RecorrenciaId}) ";
        }
    }

    internal static partial class AtendimentoGatewaySQLiteExtensions
    {
        /// <summary>
        /// Returns the query unchanged when filtro is null. Otherwise each step in the chain also
        /// leaves the query unchanged when its own filter value is absent.
        /// </summary>
        public static TableQuery<Atendimento> Filtrar(this TableQuery<Atendimento> query, FiltroDaAgenda filtro)
        {
            if (filtro == null) return query;
            return query.FiltrarDataInicio(filtro)
                        .FiltrarDataFim(filtro)
                        .FiltrarClientes(filtro)
                        .FiltrarPorResponsavel(filtro)
                        .FiltrarMeioDeContato(filtro);
        }

        /// <summary>
        /// Matches on DataFim, following the same rule as the SQL helper.
        /// </summary>
        private static TableQuery<Atendimento> FiltrarDataInicio(this TableQuery<Atendimento> query, FiltroDaAgenda filtro)
        {
            if (filtro.DataInicio == null) return query;
            return query.Where(e => e.DataFim >= filtro.DataInicio);
        }

        private static TableQuery<Atendimento> FiltrarDataFim(this TableQuery<Atendimento> query, FiltroDaAgenda filtro)
        {
            if (filtro.DataFim == null) return query;
            // Like the SQL version, the end is widened to the next midnight and compared strictly.
            var dataFim = filtro.DataFim.Value.Date.AddDays(1);
            return query.Where(e => e.DataFim < dataFim);
        }

        /// <summary>
        /// Keeps only attendances whose ClienteId is in the list. A null or empty list leaves the
        /// query as it is.
        /// </summary>
        private static TableQuery<Atendimento> FiltrarClientes(this TableQuery<Atendimento> query, FiltroDaAgenda filtro)
        {
            if (filtro.IdDosClientes == null || IEnumerable_None.None(filtro.IdDosClientes)) return query;
            return query.Where(e => filtro.IdDosClientes.Contains(e.ClienteId));
        }

        private static TableQuery<Atendimento> FiltrarMeioDeContato(this TableQuery<Atendimento> query, FiltroDaAgenda filtro)
        {
            if (filtro.MeioDeContato == null) return query;
            // The enum is cast into a local int before the lambda, so the predicate compares the
            // stored Tipo with a plain value.
            var meioDeContato = (int)filtro.MeioDeContato;
            return query.Where(e => e.Tipo == meioDeContato);
        }

        /// <summary>
        /// Sorts ascending by end date, then by start date. ObterRealizados instead sorts by
        /// data_inicio.
        /// </summary>
        public static TableQuery<Atendimento> Ordenar(this TableQuery<Atendimento> query)
        {
            return query
                .OrderBy(atendimento => atendimento.DataFim)
                .ThenBy(atendimento => atendimento.DataInicio);
        }

        /// <summary>
        /// Indice is the number of rows to skip, as with OFFSET in ObterRealizados.
        /// </summary>
        public static TableQuery<Atendimento> Paginar(this TableQuery<Atendimento> query, Paginacao paginacao)
        {
            return query.Skip(paginacao.Indice).Take(paginacao.Tamanho);
        }
    }
}
