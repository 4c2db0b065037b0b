/*
 * Static facade that forwards every query and save to a single CheckInCheckOutGatewaySQLite
 * instance. That instance is created once, when the class is first used, and is shared by all
 * callers. The methods add no logic of their own, so their behaviour on missing records or
 * failures is that of the SQLite gateway.
 */
using System.Collections.Generic;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    internal static class CheckInCheckOutGateway
    {
        /// <summary>
        /// Initialized with the type, so an exception thrown by Make surfaces as a
        /// TypeInitializationException on the first call to any member.
        /// </summary>
        private static readonly CheckInCheckOutGatewaySQLite Gateway = CheckInCheckOutGatewaySQLite.Make();

        public static bool PossuiCheckIn(int empresaLogadaId, int atendimentoId)
        {
            return Gateway.PossuiCheckIn(empresaLogadaId, atendimentoId);
        }

        internal static CheckInCheckOut ObterCheckInEmAberto(int empresaId, int colaboradorId)
        {
            return Gateway.ObterCheckInEmAberto(empresaId, colaboradorId);
        }

        public static CheckInCheckOut ObterCheckOutDoAtendimento(int atendimentoId)
        {
            return Gateway.ObterCheckOutDoAtendimento(atendimentoId);
        }

        internal static IEnumerable<int> ObterIdsDosAtendimentosComCheckInEmAberto(int empresaId, int colaboradorId)
        {
            return Gateway.ObterIdsDosAtendimentosComCheckInEmAberto(empresaId, colaboradorId);
        }

        internal static CheckInCheckOut ObterPorId(int id)
        {
            return Gateway.ObterPorID(id);
        }

        internal static void Salvar(CheckInCheckOut checkInCheckOut)
        {
            Gateway.Salvar(checkInCheckOut);
        }
    }
}
