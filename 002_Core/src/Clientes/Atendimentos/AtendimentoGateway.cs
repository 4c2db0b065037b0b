/*
 * Static entry point for reading and saving attendances. Each method passes its arguments
 * unchanged to one AtendimentoGatewaySQLite instance, which is created once when the class is
 * first used.
 */
using System.Collections.Generic;
using Core.Agenda;
using Core.Clientes.Atendimentos;
using Core.Infraestrutura;

namespace Core.Clientes.Atendimentos
{
    public static class AtendimentoGateway
    {
        /// <summary>
        /// This is the only instance, shared by every call. AtendimentoGatewaySQLite has a private
        /// constructor, so Make is the only way to build it.
        /// </summary>
        private static readonly AtendimentoGatewaySQLite Gateway = AtendimentoGatewaySQLite.Make();


        public static List<ItemRealizado> ObterRealizados(int empresaId, Paginacao paginacao, FiltroDaAgenda filtro)
        {
            return Gateway.ObterRealizados(empresaId, paginacao, filtro);
        }


        public static Atendimento ObterPorEvento(int empresaId, int eventoId)
        {
            return Gateway.ObterPorEvento(empresaId, eventoId);
        }


        public static Atendimento ObterPorId(int id)
        {
            return Gateway.ObterPorID(id);
        }

        public static void Salvar(Atendimento atendimento)
        {
            Gateway.Salvar(atendimento);
        }
    }
}
