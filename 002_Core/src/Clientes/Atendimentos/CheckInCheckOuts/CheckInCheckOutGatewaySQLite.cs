/*
 * Reads check-in and check-out records from SQLite, either for one visit or for the open check-ins
 * of a company's collaborator. ObterIdsDosAtendimentosComCheckInEmAberto runs a raw SQL query
 * whose two positional parameters come from the nested row class. ObterCheckInEmAberto takes the
 * first id that query returns and loads that visit's check-in through the base Gateway's predicate
 * lookup. The single-record lookups and PossuiCheckIn filter on Excluido == false and on a Tipo
 * value from CheckInCheckOutEnum, so soft-deleted rows never match them.
 */
using Core.Clientes.Atendimentos.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Geolocalizacao;
using Core.Infraestrutura.Utils;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckInCheckOutGatewaySQLite : Gateway<CheckInCheckOut>
    {
        #region Factory

        /// <summary>
        /// Factory used instead of the constructor; it takes no arguments and returns a new
        /// instance on each call.
        /// </summary>
        internal static CheckInCheckOutGatewaySQLite Make()
        {
            return new CheckInCheckOutGatewaySQLite();
        }
        #endregion
        #region Evento Disparado|Finalizado|Prox Atividade

        /// <summary>
        /// The id query is sorted by data_registro descending, so First() picks the most recently
        /// registered open check-in when a collaborator has several. With no ids it returns null
        /// without a second lookup.
        /// </summary>
        public CheckInCheckOut ObterCheckInEmAberto(int empresaId, int colaboradorId)
        {
            var atendimentoIds = ObterIdsDosAtendimentosComCheckInEmAberto(empresaId, colaboradorId);
            if (atendimentoIds.None())
                return null;

            var primeiroAtendimentoId = atendimentoIds.First();
            return ObterCheckInDoAtendimento(primeiroAtendimentoId);
        }

        /// <summary>
        /// Matches a non-deleted check-in row of the visit; unlike PossuiCheckIn, the company is
        /// not part of this filter.
        /// </summary>
        public CheckInCheckOut ObterCheckInDoAtendimento(int atendimentoId)
        {
            return Obter(c => c.Excluido == false && c.AtendimentoId == atendimentoId && c.Tipo == (int)CheckInCheckOutEnum.CheckIn);
        }

        /// <summary>
        /// Same lookup as ObterCheckInDoAtendimento but for the check-out type;
        /// CheckInCheckOutService.AtendimentoPossuiCheckOut treats a null result as meaning the
        /// visit has no check-out.
        /// </summary>
        public CheckInCheckOut ObterCheckOutDoAtendimento(int atendimentoId)
        {
            return Obter(c => c.Excluido == false && c.AtendimentoId == atendimentoId && c.Tipo == (int)CheckInCheckOutEnum.CheckOut);
        }

        public IEnumerable<int> ObterIdsDosAtendimentosComCheckInEmAberto(int empresaId, int colaboradorId)
        {
            // A row aliased check_in with tipo = 1 counts as open when several conditions hold.
            // Its visit must belong to the given company and collaborator. Neither row may be
            // soft-deleted: the join on excluido plus check_in.excluido = 0 forces both to 0. No
            // tipo = 2 row may exist for the same visit and company with the same excluido value,
            // so a deleted check-out leaves the check-in open.
            const string Consulta = @"select 
                                                check_in.atendimento_id
                                            from 
                                                clientes_checkincheckout check_in
                                            inner join 
                                                clientes_atendimento atendimento on
                                                    atendimento.id         = check_in.atendimento_id
                                                and atendimento.empresa_id = check_in.empresa_id
                                                and atendimento.excluido = check_in.excluido
                                            where 
                                                    check_in.tipo = 1
                                                and check_in.empresa_id = ?
                                                and atendimento.colaborador_id = ?
                                                and check_in.excluido = 0
                                                and not exists (select 1 
                                                            from clientes_checkincheckout check_out 
                                                            where check_out.tipo = 2 
                                                            and check_out.atendimento_id = check_in.atendimento_id
                                                            and check_out.empresa_id = check_in.empresa_id
                                                            and check_out.excluido = check_in.excluido)

                                            order by 
                                                data_registro desc";

            // The arguments bind to the two ? placeholders in order, empresaId first and
            // colaboradorId second. Each mapped row carries only atendimento_id and is projected
            // to a plain int sequence.
            return Pesquisar<IdsDoAtendimentoComCheckInEmAberto>(Consulta, IdsDoAtendimentoComCheckInEmAberto.ObterArgumentos(empresaId, colaboradorId))
                .Select(atendimento => atendimento.AtendimentoId);
        }

        /// <summary>
        /// Unlike the per-visit lookups, this also requires the row to belong to the company passed
        /// in. It counts all matching rows, so duplicate check-ins still yield true.
        /// </summary>
        public bool PossuiCheckIn(int empresaLogadaId, int atendimentoId)
        {
            return Contar(c => c.Excluido == false && c.EmpresaId == empresaLogadaId
                            && c.AtendimentoId == atendimentoId && c.Tipo == (int)CheckInCheckOutEnum.CheckIn) > 0;
        }

        #endregion

        #region SQLite

        /// <summary>
        /// Row shape for the raw query: the Column attribute maps the atendimento_id column onto
        /// AtendimentoId.
        /// </summary>
        private class IdsDoAtendimentoComCheckInEmAberto
        {
            [Column("atendimento_id")]
            public int AtendimentoId { get; set; }

            public const string Consulta = @"select 
                                                check_in.atendimento_id
                                            from 
                                                clientes_checkincheckout check_in
                                            inner join 
                                                clientes_atendimento atendimento on
                                                    atendimento.id         = check_in.atendimento_id
                                                and atendimento.empresa_id = check_in.empresa_id
                                                and atendimento.excluido = check_in.excluido
                                            where 
                                                    check_in.tipo = 1
                                                and check_in.empresa_id = ?
                                                and atendimento.colaborador_id = ?
                                                and check_in.excluido = 0
                                                and not exists (select 1 
                                                            from clientes_checkincheckout check_out 
                                                            where check_out.tipo = 2 
                                                            and check_out.atendimento_id = check_in.atendimento_id
                                                            and check_out.empresa_id = check_in.empresa_id
                                                            and check_out.excluido = check_in.excluido)

                                            order by 
                                                data_registro desc";

            /// <summary>
            /// Builds the positional argument array in the order the placeholders appear: company
            /// first, collaborator second.
            /// </summary>
            public static object[] ObterArgumentos(int empresaId, int colaboradorId)
            {
                return new object[]
                {
                    empresaId,
                    colaboradorId
                };
            }
        }
        #endregion
    }
}
