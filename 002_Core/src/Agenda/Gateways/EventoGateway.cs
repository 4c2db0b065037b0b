/*
 * Builds SQLite queries over agenda events. Public methods scope rows to one company and pass a
 * lambda to Gateway.Filtrar. The lambda chains private TableQuery extension steps, and each step
 * adds a Where only when its FiltroDaAgenda field is set. Parallel internal methods turn the same
 * filter fields into raw SQL fragments that start with " AND " and put named parameters into a
 * dictionary the caller supplies. The class holds no fields, and each read of the Gateway property
 * builds a new Gateway<Evento>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;

namespace Core.Agenda.Gateways
{
    public static class EventoGateway
    {
        /// <summary>
        /// Both bounds are inclusive and compared as exact timestamps. The date end is not widened
        /// here, unlike FiltrarDataFim.
        /// </summary>
        public static List<Evento> ObterEventosPorPeriodo(int empresaId, DateTime dataInicial, DateTime dataFinal)
        {
            return Gateway.Filtrar(query => query.Where(evento =>
               evento.EmpresaId == empresaId &&
               evento.DataEvento >= dataInicial &&
               evento.DataEvento <= dataFinal)).ToList();
        }

        /// <summary>
        /// Returns only pending, non-deleted events. Filtering runs first, then ordering, then
        /// paging, so Skip/Take cut pages out of a stable date order.
        /// </summary>
        public static List<Evento> ObterEventos(int empresaId, Infraestrutura.Paginacao paginacao, FiltroDaAgenda filtro = null)
        {
            return Gateway.Filtrar(query =>
            query
                .Where(evento => evento.EmpresaId == empresaId && evento.Realizado == false && evento.Excluido == false)
                .Filtrar(filtro)
                .Ordenar()
                .Paginar(paginacao)
                ).ToList();
        }

        public static Evento ObterPorID(int eventoId) => Gateway.ObterPorID(eventoId);

        /// <summary>
        /// A new instance is created on every access. Each call site gets its own gateway object.
        /// </summary>
        static Core.Infraestrutura.Database.Gateway<Evento> Gateway => new Infraestrutura.Database.Gateway<Evento>();

        private static SQLite.TableQuery<Evento> Filtrar(this SQLite.TableQuery<Evento> query, FiltroDaAgenda filtro)
        {
            // A null filter leaves only the company, Realizado and Excluido conditions from
            // ObterEventos.
            if (filtro == null)
                return query;

            return query
                 .FiltrarDataInicio(filtro)
                 .FiltrarDataFim(filtro)
                 .FiltrarClientes(filtro)
                 .FiltrarPorResponsavel(filtro)
                 .FiltrarMeioDeContato(filtro)
                 .FiltrarRoteiro(filtro);
        }

        private static SQLite.TableQuery<Evento> FiltrarDataInicio(this SQLite.TableQuery<Evento> query, FiltroDaAgenda filtro)
        {
            if (!filtro.DataInicio.HasValue)
                return query;

            return query.Where(e => e.DataEvento >= filtro.DataInicio);
        }

        internal static string FiltrarDataInicio(FiltroDaAgenda filtro, Dictionary<string, object> consultaParams)
        {
            if (!filtro.DataInicio.HasValue)
                return string.Empty;

            // Dictionary.Add throws on an existing key, so each parameter-adding method may run
            // only once per dictionary.
            consultaParams.Add("@data_inicio_evento", filtro.DataInicio.Value);

            return " AND data_evento >= @data_inicio_evento ";
        }

        private static SQLite.TableQuery<Evento> FiltrarDataFim(this SQLite.TableQuery<Evento> query, FiltroDaAgenda filtro)
        {
            if (!filtro.DataFim.HasValue)
                return query;

            // The time part is dropped and one day is added, so the whole end day is kept. For
            // example, a DataFim of 15:30 on some day becomes 00:00 of the next day, and an event
            // at 23:59 on the end day still passes the strict less-than.
            var dataFim = filtro.DataFim.Value.Date.AddDays(1);

            return query.Where(e => e.DataEvento < dataFim);
        }

        internal static string FiltrarDataFim(FiltroDaAgenda filtro, Dictionary<string, object> consultaParams)
        {
            if (!filtro.DataFim.HasValue)
                return string.Empty;

            consultaParams.Add("@data_fim_evento", filtro.DataFim.Value.Date.AddDays(1));

            // Like the LINQ path, the end is widened to the next midnight and compared strictly.
            return " AND data_evento < @data_fim_evento ";
        }

        private static SQLite.TableQuery<Evento> FiltrarClientes(this SQLite.TableQuery<Evento> query, FiltroDaAgenda filtro)
        {
            // Null and empty lists both mean no client restriction.
            if (filtro.IdDosClientes == null || filtro.IdDosClientes.None())
                return query;

            return query.Where(e => filtro.IdDosClientes.Contains(e.ClienteId));
        }

        internal static string FiltrarClientes(FiltroDaAgenda filtro)
        {
            if (filtro.IdDosClientes != null && !filtro.IdDosClientes.None())
                return string.Format(" AND cliente_id IN ({0}) ", string.Join(",", filtro.IdDosClientes));

            return string.Empty;
        }

        private static SQLite.TableQuery<Evento> FiltrarPorResponsavel(this SQLite.TableQuery<Evento> query, FiltroDaAgenda filtro)
        {
            if (filtro.IdDosResponsaveis == null || filtro.IdDosResponsaveis.None())
                return query;

            return query.Where(e => filtro.IdDosResponsaveis.Contains(e.ColaboradorId));
        }

        internal static string FiltrarPorResponsavel(FiltroDaAgenda filtro)
        {
            // Unlike the LINQ version, an empty or null list still restricts the result. It limits
            // rows to the ids returned by ObterColaboradoresDisponiveis.
            if (filtro.IdDosResponsaveis == null || filtro.IdDosResponsaveis.None())
            {
                var todos = Colaboradores.ColaboradorService.ObterColaboradoresDisponiveis().Select(c => c.ID);

                return string.Format(" AND colaborador_id IN ({0}) ", string.Join(",", todos));
            }

            return string.Format(" AND colaborador_id IN ({0}) ", string.Join(",", filtro.IdDosResponsaveis));
        }

        private static SQLite.TableQuery<Evento> FiltrarMeioDeContato(this SQLite.TableQuery<Evento> query, FiltroDaAgenda filtro)
        {
            if (!filtro.MeioDeContato.HasValue)
                return query;

            // The value is converted to int once, outside the lambda. The query then compares Tipo
            // with a plain captured int.
            var meioContato = (int)filtro.MeioDeContato;

            return query.Where(e => e.Tipo == meioContato);
        }

        internal static string FiltrarMeioDeContato(FiltroDaAgenda filtro, Dictionary<string, object> consultaParams)
        {
            if (!filtro.MeioDeContato.HasValue)
                return string.Empty;

            var meioContato = (int)filtro.MeioDeContato;

            consultaParams.Add("@tipo_evento", meioContato);

            return " AND tipo = @tipo_evento ";
        }

        internal static string FiltrarRoteiro(FiltroDaAgenda filtro)
        {
            // An IdRoteiro of 0 means no route filter.
            if (filtro.IdRoteiro == 0)
                return string.Empty;

            var roteiro = Roteirizacao.Gateways.RoteiroGatewayFactory.Make().ObterPorId(filtro.IdRoteiro);

            // An id that matches no route is ignored rather than excluding every row.
            if (roteiro == null)
                return string.Empty;

            // Events are matched through the route's RecorrenciaId, not through the route id.
            return string.Format(" AND recorrencia_id = {0} ", roteiro.RecorrenciaId);
        }

        private static SQLite.TableQuery<Evento> FiltrarRoteiro(this SQLite.TableQuery<Evento> query, FiltroDaAgenda filtro)
        {
            if (filtro.IdRoteiro == 0)
                return query;

            var roteiro = Roteirizacao.Gateways.RoteiroGatewayFactory.Make().ObterPorId(filtro.IdRoteiro);

            if (roteiro == null)
                return query;

            return query.Where(e => e.RecorrenciaId == roteiro.RecorrenciaId);
        }

        private static SQLite.TableQuery<Evento> Ordenar(this SQLite.TableQuery<Evento> query)
        {
            return query.OrderBy(evento => evento.DataEvento);
        }

        private static SQLite.TableQuery<Evento> Paginar(this SQLite.TableQuery<Evento> query, Infraestrutura.Paginacao paginacao)
        {
            // Indice goes straight to Skip, so it counts rows, not pages. With Indice 20 and
            // Tamanho 10, the result is rows 21–30 of the ordered result.
            return query
                .Skip(paginacao.Indice)
                .Take(paginacao.Tamanho);
        }

        public static void Salvar(Evento evento)
        {
            Gateway.Salvar(evento);
        }

        public static List<Evento> ObterEventosPorRecorrenciaId(int recorrenciaId) => Gateway.Filtrar(e => e.RecorrenciaId == recorrenciaId).ToList();

        public static bool ExisteEventoComChavePrincipalDuplicada(Evento evento)
        {
            // Events without a recurrence or a client are never reported as duplicates.
            if (!evento.RecorrenciaId.HasValue || !evento.ClienteId.HasValue)
                return false;

            // The company comes from the logged-in session, not from the event, and the four
            // values bind to the ? placeholders in order.
            var nroDeEventos = Infraestrutura.Database.MobileBD.bd.database.ExecuteScalar<int>(@"SELECT COUNT(1) NroEventos
                                   FROM agenda_evento
                                  WHERE empresa_id = ?
                                    AND recorrencia_id = ?
                                    AND cliente_id = ?
                                    AND data_evento = ?", 
                                   Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID,
                                   evento.RecorrenciaId,
                                   evento.ClienteId,
                                   evento.DataEvento);

            // One matching row is not a duplicate. The count has to reach two before the key is
            // treated as repeated.
            return nroDeEventos > 1;
        }
    }
}
