/*
 * Offers static entry points for the check-in/check-out feature and delegates writes and lookups
 * to use cases and to CheckInCheckOutGateway. Most calls scope themselves to the logged-in company
 * and collaborator read from Sessao.sessao, so they depend on that session being populated. Access
 * to the feature requires both the stored configuration and the company plan. The mandatory flag
 * only counts when access is granted.
 */
using Core.Administrativo;
using Core.Clientes.Atendimentos.CheckInCheckOuts.Usecases;
using Core.Infraestrutura.Geolocalizacao;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public static class CheckInCheckOutService
    {
        public static bool AtendimentoPossuiCheckOut(int atendimentoId)
        {
            return CheckInCheckOutGateway.ObterCheckOutDoAtendimento(atendimentoId) != null;
        }

        public static bool EhObrigatorio()
        {
            // Short-circuits: without access, Obrigatorio is never consulted. With access, the
            // configuration is loaded twice, once inside PossuiAcessoAoRecurso and once here.
            return PossuiAcessoAoRecurso() && ObterConfiguracao().Obrigatorio;
        }

        public static CheckInCheckOut FazerCheckIn(int clienteId, Localizacao localizacao, int? eventoId = null)
        {
            return FazerCheckInUsecase.Executar(clienteId, localizacao, eventoId);
        }

        public static CheckInCheckOut FazerCheckOut(int checkInId, Localizacao localizacao)
        {
            return FazerCheckOutUsecase.Executar(checkInId, localizacao);
        }

        public static void FazerCheckOutEmTodosOsAtendimentosComCheckInEmAberto(Localizacao localizacao)
        {
            FazerCheckOutEmTodosOsAtendimentosComCheckInEmAbertoUsecase.Executar(localizacao);
        }

        public static int ObterAtendimentoId(int checkInCheckOutId)
        {
            // A missing record becomes CheckInCheckOutInexistenteException tagged with the logged
            // company's id, so callers never get a default visit id back.
            var checkIn = ObterCheckInCheckOut(checkInCheckOutId) ??
                          throw new CheckInCheckOutInexistenteException(Sessao.sessao.EmpresaLogada.ID, checkInCheckOutId);

            return checkIn.AtendimentoId;
        }

        public static CheckInCheckOut ObterCheckInCheckOut(int checkInCheckOutId)
        {
            return CheckInCheckOutGateway.ObterPorId(checkInCheckOutId);
        }

        public static CheckInCheckOut ObterCheckInEmAberto()
        {
            return CheckInCheckOutGateway.ObterCheckInEmAberto(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId);
        }

        public static Cliente ObterClienteDoCheckInCheckOut(int checkInCheckOutId)
        {
            return ObterClienteDoCheckInCheckOutUsecase.Executar(checkInCheckOutId);
        }

        public static int? ObterEventoId(int checkInCheckOutId)
        {
            // A missing check-in yields null instead of an exception; any other failure, including
            // one raised by AtendimentoService, still propagates.
            try
            {
                return AtendimentoService.ObterEventoId(ObterAtendimentoId(checkInCheckOutId));
            }
            catch (CheckInCheckOutInexistenteException)
            {
                return null;
            }
        }

        public static IEnumerable<int> ObterIdsDosAtendimentosComCheckInEmAberto()
        {
            return CheckInCheckOutGateway.ObterIdsDosAtendimentosComCheckInEmAberto(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId);
        }

        public static bool PossuiAcessoAoRecurso()
        {
            // Both the configuration's Habilitado flag and the plan permission must be true. The
            // configuration is read first, and the permission object is only built when the
            // feature is enabled.
            return ObterConfiguracao().Habilitado &&
                   new PermissaoEntity(Sessao.sessao.EmpresaLogada.Plano).CheckInCheckOut;
        }

        public static bool PossuiCheckIn(int atendimentoId)
        {
            return CheckInCheckOutGateway.PossuiCheckIn(Sessao.sessao.EmpresaLogada.ID, atendimentoId);
        }

        public static bool PossuiCheckInEmAberto()
        {
            // True as soon as one open visit id is found.
            return ObterIdsDosAtendimentosComCheckInEmAberto().Any();
        }

        internal static ConfiguracaoDeCheckInCheckOut ObterConfiguracao()
        {
            return ObterConfiguracaoDeCheckInCheckOutUsecase.Executar(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId);
        }

        internal static IEnumerable<CheckInCheckOut> ObterTodosOsCheckInsEmAberto()
        {
            // Uses a new SQLite gateway directly and resolves each open visit id to its check-in.
            // Visits whose check-in lookup returns null are dropped, and ToList enumerates the
            // query once here.
            var gateway = new CheckInCheckOutGatewaySQLite();

            return gateway.ObterIdsDosAtendimentosComCheckInEmAberto(Sessao.sessao.EmpresaLogada.ID, Sessao.sessao.ColaboradorId)
                .Select(gateway.ObterCheckInDoAtendimento)
                .Where(checkIn => checkIn != null)
                .ToList();
        }
    }
}
