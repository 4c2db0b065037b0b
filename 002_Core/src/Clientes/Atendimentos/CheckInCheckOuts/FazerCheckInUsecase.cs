/*
 * Creates a check-in for a client. After checking feature access it creates a visit and saves a
 * check-in record linked to it. It then copies the check-in's registration time into the visit's
 * start date and saves the visit.
 */
using Core.Infraestrutura.Geolocalizacao;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public static class FazerCheckInUsecase
    {
        public static CheckInCheckOut Executar(int clienteId, Localizacao localizacao, int? eventoId = null)
        {
            // Throws before anything is written, so a caller without access gets neither a visit
            // nor a record.
            if (AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut() == false)
                throw new SemAcessoAoRecursoDeCheckInCheckOutException();

            var atendimento = AtendimentoService.CriarVisita(clienteId, eventoId);
            var checkIn = CriarCheckInCheckOut(atendimento, clienteId, localizacao);

            AtribuirDataInicioAoAtendimento(atendimento, checkIn);

            return checkIn;
        }

        private static void AtribuirDataInicioAoAtendimento(Atendimento atendimento, CheckInCheckOut checkIn)
        {
            // Runs after the check-in has been saved, so the start date takes whatever
            // DataRegistro the record holds at that point.
            atendimento.DataInicio = checkIn.DataRegistro;
            atendimento.Salvar();
        }

        private static CheckInCheckOut CriarCheckInCheckOut(Atendimento atendimento, int clienteId, Localizacao localizacao)
        {
            // The company comes from the visit rather than the session, so the record and its
            // visit share a company, as the join in the open check-in query requires.
            var checkIn = new CheckInCheckOut()
            {
                AtendimentoId = atendimento.ID,
                ClienteId = clienteId,
                EmpresaId = atendimento.EmpresaId,
                Tipo = (int)CheckInCheckOutEnum.CheckIn
            };

            // Location is applied before saving so that it is stored with the record.
            CheckInCheckOutAtribuirLocalizacao.AtribuirLocalizacao(checkIn, localizacao);
            CheckInCheckOutGateway.Salvar(checkIn);

            return checkIn;
        }
    }
}
