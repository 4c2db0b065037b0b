/*
 * Closes an open check-in by saving a new check-out record for the same visit, stamping the
 * visit's end date and firing its event. Executar runs the lookup, then validation, record
 * creation, the end date and the event, in that order; validation throws before anything is
 * written.
 */
namespace Core.Clientes.Atendimentos.CheckInCheckOuts;

public static class FazerCheckOutUsecase
{
    public static CheckInCheckOut Executar(int checkInId, Core.Infraestrutura.Geolocalizacao.Localizacao localizacao)
    {
        CheckInCheckOut checkIn = CheckInCheckOutService.ObterCheckInCheckOut(checkInId);

        // Throws when the check-in is missing, is itself a check-out, or its visit already has a
        // check-out.
        ValidarComExcecao(checkInId, checkIn);

        CheckInCheckOut checkOut = CriarCheckInCheckOut(checkIn, localizacao);

        // Runs after CriarCheckInCheckOut has saved the new record, so DataFim takes the
        // check-out's DataRegistro; if the visit is not found this step is skipped, but the event
        // below still fires.
        AtribuirDataFimAoAtendimento(checkOut);
        RealizarEvento(checkOut);

        return checkOut;
    }

    private static void AtribuirDataFimAoAtendimento(CheckInCheckOut checkOut)
    {
        Atendimento? atendimento = AtendimentoService.ObterAtendimento(checkOut.AtendimentoId);

        if (atendimento == null)
        {
            return;
        }

        atendimento.DataFim = checkOut.DataRegistro;

        atendimento.Salvar();
    }

    private static void ValidarComExcecao(int checkInId, CheckInCheckOut? checkIn)
    {
        if (checkIn == null)
        {
            throw CheckOutException.MakeCheckInNaoExiste(checkInId);
        }

        // Tipo 2 is compared as a raw number here, while the new record uses
        // CheckInCheckOutEnum.CheckOut.
        if (checkIn.Tipo == 2)
        {
            throw CheckOutException.MakeCheckInEhUmCheckOut(checkInId);
        }

        if (CheckInCheckOutService.AtendimentoPossuiCheckOut(checkIn.AtendimentoId))
        {
            throw CheckOutException.MakeCheckInJaPossuiCheckOut(checkInId);
        }
    }

    private static CheckInCheckOut CriarCheckInCheckOut(CheckInCheckOut checkIn, Core.Infraestrutura.Geolocalizacao.Localizacao localizacao)
    {
        // Visit, client and company ids are copied from the check-in, so both records belong to
        // the same visit.
        var checkOut = new CheckInCheckOut
        {
            AtendimentoId = checkIn.AtendimentoId,
            ClienteId = checkIn.ClienteId,
            EmpresaId = checkIn.EmpresaId,
            Tipo = (int)CheckInCheckOutEnum.CheckOut
        };

        CheckInCheckOutAtribuirLocalizacao.AtribuirLocalizacao(checkOut, localizacao);

        CheckInCheckOutGateway.Salvar(checkOut);

        return checkOut;
    }

    private static void RealizarEvento(CheckInCheckOut checkOut)
    {
        AtendimentoService.RealizarEventoDoAtendimento(checkOut.AtendimentoId);
    }
}
