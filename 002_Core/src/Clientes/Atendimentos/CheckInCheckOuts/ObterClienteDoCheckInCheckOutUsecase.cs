/*
 * Finds the client behind a check-in or check-out record, throwing a plain Exception that names
 * the id when either the record or its client cannot be found.
 */
namespace Core.Clientes.Atendimentos.CheckInCheckOuts;

public static class ObterClienteDoCheckInCheckOutUsecase
{
    public static Cliente Executar(int checkInCheckOutId)
    {
        CheckInCheckOut? checkInCheckOut = CheckInCheckOutService.ObterCheckInCheckOut(checkInCheckOutId);

        if (checkInCheckOut == null)
        {
            throw new System.Exception($"Não foi encontrado o Check-In/Check-Out com Id = ({checkInCheckOutId}).");
        }

        return
            ClienteGatewaySQLiteFactory.Make().ObterPorID(checkInCheckOut.ClienteId)
            ?? throw new System.Exception($"Não foi encontrado um Cliente com Id = {checkInCheckOut.ClienteId}.");
    }
}
