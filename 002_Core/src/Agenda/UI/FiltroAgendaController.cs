/*
 * Builds the select states for the agenda filters: contact method, route and responsible user.
 * Each async method runs its work through AppTask.Run and puts an "all" empty option first. It
 * then appends the loaded items and selects the item whose id matches the request, falling back to
 * the empty option when none matches. The responsible-user lists come either from
 * EdicaoEventoController or directly from ColaboradorService.
 */
using Core.Agenda.UI.EdicaoEvento;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Roteirizacao;
using Core.Roteirizacao.UseCases;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Agenda.UI
{
    public static class FiltroAgendaController
    {
        public static async Task<SelectViewState> ObterViewStateDeMeioDeContatoAsync(TiposDeEventoEnum? selecionado)
        {
            return await AppTask.Run(() =>
            {
                var opcaoVazia = SelectItemViewState.CreateOpcaoVazia("Todos os meios de contato");
                var lista = new List<SelectItemViewState>() { opcaoVazia };
                lista.AddRange(EdicaoEventoController.ConverterTipoEventoEnumParaViewState().Itens);
                // A null selecionado makes the predicate false for every item, so the empty option
                // is chosen. Otherwise the enum's int value is compared with each item's Id.
                var itemSelecionado = lista.FirstOrDefault(i => selecionado.HasValue && i.Id == (int)selecionado.Value) ?? opcaoVazia;

                return new SelectViewState(itemSelecionado, lista);
            });
        }

        public static async Task<SelectViewState> ObterViewStateDeMeioDosRoteirosAsync(int selecionado)
        {
            return await AppTask.Run(() =>
            {
                var opcaoVazia = SelectItemViewState.CreateOpcaoVazia("Todos os roteiros");
                var roteirosViewState = new List<SelectItemViewState>() { opcaoVazia };

                // The use case receives an empty id list and the company id of the logged-in
                // session.
                var roteiros = ObterRoteirosAtivosDoUsuarioUseCaseFactory.Make().Executar(new List<int>(), Sessao.sessao.EmpresaLogada.ID);
                roteiros.ForEach(roteiro =>
                {
                    roteirosViewState.Add(new SelectItemViewState(roteiro.ID, roteiro.Nome));
                });

                // Any route id that matches no loaded route falls back to the empty option.
                var itemSelecionado = roteirosViewState.FirstOrDefault(i => i.Id == selecionado) ?? opcaoVazia;

                return new SelectViewState(itemSelecionado, roteirosViewState);
            });
        }

        public static async Task<SelectViewState> ObterViewStateDeResponsavelAsync(List<int> parametrosIdDosResponsaveis, int? clienteId)
        {
            return await AppTask.Run(() =>
            {
                // Only the first id in the list is used, and an empty list gives 0. The item with
                // id 0 is then picked if there is one, or else the empty option.
                var selecionado = parametrosIdDosResponsaveis.FirstOrDefault();
                var opcaoVazia = CriarOpcaoVaziaDeResponsaveis();
                var lista = new List<SelectItemViewState>() { opcaoVazia };
                // The client id, which may be null, is passed as a named argument to
                // EdicaoEventoController.
                lista.AddRange(EdicaoEventoController.ConverterResponsavelParaViewState(clienteId: clienteId).Itens);
                var itemSelecionado = lista.FirstOrDefault(i => i.Id == selecionado) ?? opcaoVazia;

                return new SelectViewState(itemSelecionado, lista);
            });
        }

        static SelectItemViewState CriarOpcaoVaziaDeResponsaveis()
        {
            return SelectItemViewState.CreateOpcaoVazia("Todos os usuários");
        }

        public static async Task<SelectViewState> ObterResponsaveisSelecionaveisAsync(int responsavelSelecionado, int clienteId)
        {
            return await AppTask.Run(() =>
            {
                return ConverterResponsavelParaViewState(responsavelSelecionado, clienteId);
            });
        }

        /// <summary>
        /// This path loads collaborators directly from ColaboradorService and converts each one
        /// with EdicaoEventoController.ConverterModelParaViewState, keeping the empty option first.
        /// </summary>
        internal static SelectViewState ConverterResponsavelParaViewState(int colaboradorSelecionadoId, int? clienteId = null)
        {
            var colaboradorSemSelecao = CriarOpcaoVaziaDeResponsaveis();

            var lista = new List<SelectItemViewState> { colaboradorSemSelecao };
            var responsaveis = ColaboradorService.ObterColaboradoresDisponiveis(clienteId);
            lista = lista.Concat(responsaveis.Select(EdicaoEventoController.ConverterModelParaViewState)).ToList();

            var colaborador = ObterColaboradorSelecionado(colaboradorSelecionadoId, lista, colaboradorSemSelecao);
            return new SelectViewState(colaborador, lista);
        }

        /// <summary>
        /// FirstOrDefault takes the first match, so with duplicate ids the earliest item in the
        /// list wins.
        /// </summary>
        static SelectItemViewState ObterColaboradorSelecionado(int colaboradorId, List<SelectItemViewState> colaboradores, SelectItemViewState opcaoVazia)
        {
            return colaboradores.FirstOrDefault(c => c.Id == colaboradorId) ?? opcaoVazia;
        }
    }
}
