/*
 * Checks out each open check-in in turn, all with the same location; an exception from one
 * check-out ends the loop and leaves the later ones open.
 */
using Core.Infraestrutura.Geolocalizacao;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts.Usecases;

public static class FazerCheckOutEmTodosOsAtendimentosComCheckInEmAbertoUsecase
{
    public static void Executar(Localizacao localizacao)
    {
        var checkIns = CheckInCheckOutService.ObterTodosOsCheckInsEmAberto();

        foreach (var checkIn in checkIns)
        {
            CheckInCheckOutService.FazerCheckOut(checkIn.ID, localizacao);
        }
    }
}
