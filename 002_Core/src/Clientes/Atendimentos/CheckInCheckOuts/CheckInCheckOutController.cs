/*
 * Exposes check-in and check-out operations to the UI as tasks, running each service call through
 * AppTask.Run and returning an ID, a flag or a nullable value. Check-in and check-out first await
 * a location from the injected delegate with no cancellation, then hand it to the service.
 * Check-out closes the requested check-in and then closes every attendance that still has an open
 * check-in, using that same location.
 */
using Core.Infraestrutura.Geolocalizacao;
using Core.Infraestrutura.Threading.Tasks;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckInCheckOutController
    {
        /// <summary>
        /// This delegate is the only location source, supplied by the factory, so any function
        /// matching the delegate can be used.
        /// </summary>
        private readonly ObterLocalizacaoAsyncDelegate _obterLocalizacaoAsync;

        internal CheckInCheckOutController(ObterLocalizacaoAsyncDelegate obterLocalizacaoAsync)
        {
            _obterLocalizacaoAsync = obterLocalizacaoAsync;
        }

        public async Task<int> FazerCheckInAsync(int clienteId, int? eventoId = null)
        {
            // Uses CancellationToken.None, so the wait for a location cannot be cancelled from
            // here.
            var localizacao = await _obterLocalizacaoAsync.Invoke(CancellationToken.None);
            var checkIn = await FazerCheckInAsync(clienteId, localizacao, eventoId);
            return checkIn.ID;
        }

        public async Task<int> FazerCheckOutAsync(int checkInId)
        {
            var localizacao = await _obterLocalizacaoAsync.Invoke(CancellationToken.None);
            var checkOut = await FazerCheckOutAsync(checkInId, localizacao);
            return checkOut.ID;
        }

        public async Task<int> ObterCheckInAtivoAsync()
        {
            return await AppTask.Run(() =>
            {
                var checkIn = CheckInCheckOutService.ObterCheckInEmAberto();
                return checkIn.ID;
            });
        }

        public async Task<int> ObterClienteIdDoCheckInCheckOut(int checkInCheckOutId)
        {
            var clienteId = await AppTask.Run(() =>
            {
                var checkInCheckOut = CheckInCheckOutService.ObterCheckInCheckOut(checkInCheckOutId);
                return checkInCheckOut;
            });
            // Returns 0 when the service finds no record with that ID.
            return clienteId?.ClienteId ?? 0;
        }

        public async Task<int?> ObterEventoIdDoCheckInCheckOut(int checkInCheckOutId)
        {
            var eventoId = await AppTask.Run(() =>
            {
                var checkInCheckOut = CheckInCheckOutService.ObterEventoId(checkInCheckOutId);
                return checkInCheckOut;
            });
            return eventoId;
        }

        public Task<bool> PossuiAcessoAoRecursoAsync()
        {
            return AppTask.Run(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut);
        }

        public Task<bool> PossuiCheckInEmAberto()
        {
            return AppTask.Run(CheckInCheckOutService.PossuiCheckInEmAberto);
        }

        public Task<int?> ObterAtendimentoIdAsync(int checkInAtivoId)
        {
            return AppTask.Run(() =>
            {
                try
                {
                    return CheckInCheckOutService.ObterAtendimentoId(checkInAtivoId);
                }
                catch (CheckInCheckOutInexistenteException)
                {
                    return (int?)null;
                }
            });
        }

        private static Task<CheckInCheckOut> FazerCheckInAsync(int clienteId, Localizacao localizacao, int? eventoId)
        {
            return AppTask.Run(() => CheckInCheckOutService.FazerCheckIn(clienteId, localizacao, eventoId));
        }

        /// <summary>
        /// The second step starts only after the first finishes. Any attendance that is still open
        /// after the requested check-in is closed gets a check-out with the same location.
        /// </summary>
        private static async Task<CheckInCheckOut> FazerCheckOutAsync(int checkInId, Localizacao localizacao)
        {
            var checkout = await AppTask.Run(() => CheckInCheckOutService.FazerCheckOut(checkInId, localizacao));

            await AppTask.Run(() => CheckInCheckOutService.FazerCheckOutEmTodosOsAtendimentosComCheckInEmAberto(localizacao));

            return checkout;
        }
    }
}
