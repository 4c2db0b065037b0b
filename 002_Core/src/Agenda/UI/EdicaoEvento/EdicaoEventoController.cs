/*
 * Builds the view state for the event create/edit screen and writes edits back to the event. The
 * static controller runs its lookups inside AppTask.Run and turns an Evento, with its client, type
 * and responsible collaborator, into select-style view states. When the event is missing or the
 * conversion throws, it logs the error and returns a placeholder state. SalvarAsync reverses the
 * mapping: it loads the existing event, or creates one for the logged company when the id is not
 * positive, then copies the edited fields onto it and saves. EdicaoEventoViewState is an immutable
 * carrier whose constructor fills missing parts with placeholders, and Clonar makes altered
 * copies.
 */
using Core.Agenda.Usecases;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Colaboradores;
using Core.Clientes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Agenda.UI.EdicaoEvento
{
    public static class EdicaoEventoController
    {
        public static async Task<EdicaoEventoViewState> ObterViewStateParaCadastroAsync()
        {
            // A new event starts with id 0, no client, today's date and type id 1 preselected.
            // Details are empty, Editavel is false, and the responsible defaults to the session
            // collaborator, because the converter falls back to Sessao.sessao.ColaboradorId when
            // it gets no id.
            return await AppTask.Run(() => new EdicaoEventoViewState(0, null, DateTime.Today, ConverterTipoEventoEnumParaViewState(), string.Empty, ConverterResponsavelParaViewState(), false));
        }

        public static async Task<EdicaoEventoViewState> ObterViewStateParaEdicaoAsync(int id)
        {
            return await AppTask.Run(() =>
            {
                var evento = AgendaService.ObterEvento(id);
                // A missing event is logged with its id rather than thrown, so the caller gets an
                // empty placeholder whose Editavel is false.
                if (evento is null)
                {
                    DevLogGateway.LogarErro(new Exception("Evento não encontrado"), new Dictionary<string, string>
                    {
                        { "Model", "Evento" },
                        { "Método", "ObterViewStateParaEdicaoAsync" },
                        { "ID", id.ToString() }
                    });
                    return EdicaoEventoViewState.CreatePlaceholder();
                }
                return ConverterModelParaViewState(evento);
            });
        }

        public static async Task<SelectViewState> ObterResponsaveisSelecionaveisAsync(int responsavelSelecionado, int clienteId)
        {
            // The list of collaborators depends on clienteId. Passing 0 as responsavelSelecionado
            // is treated as no choice, so the session collaborator ends up selected.
            return await AppTask.Run(() => ConverterResponsavelParaViewState(responsavelSelecionado, clienteId));
        }

        private static EdicaoEventoViewState ConverterModelParaViewState(Evento evento)
        {
            try
            {
                var sessao = Sessao.sessao;
                // The Editavel flag comes from the use case, evaluated for the logged collaborator
                // against this event.
                var editavel = UsuarioPodeEditarEventoOuAtendimentoUsecase.Executar(sessao.ColaboradorId, evento);

                return new EdicaoEventoViewState(
                    evento.ID,
                    ConverterClienteParaViewState(evento.ClienteId),
                    evento.DataEvento,
                    ConverterTipoEventoEnumParaViewState(evento.Tipo),
                    evento.Descricao,
                    ConverterResponsavelParaViewState(evento.ColaboradorId, evento.ClienteId),
                    editavel
                );
            }
            catch (Exception ex)
            {
                // Any exception raised while converting, including in the client or collaborator
                // lookups, ends here. The null-conditional keeps the logging itself from throwing
                // when evento is null.
                DevLogGateway.LogarErro(ex, new Dictionary<string, string>
                {
                    { "Model", "Evento" },
                    { "ID", evento?.ID.ToString() ?? string.Empty }
                });
                return EdicaoEventoViewState.CreatePlaceholder();
            }
        }
        
        /// <summary>
        /// This method is public and takes a Colaborador, so it can be passed as a method group to
        /// Select in ConverterResponsavelParaViewState.
        /// </summary>
        public static SelectItemViewState ConverterModelParaViewState(Colaborador colaborador)
        {
            return new SelectItemViewState(colaborador.ID, colaborador.Nome);
        }

        private static SelectItemViewState? ConverterClienteParaViewState(int? clienteId)
        {
            if (!clienteId.HasValue) return null;

            var cliente = ClienteService.ObterCliente(clienteId.Value);
            // A client id with no matching record still yields an item with that id and an empty
            // name, so the stored id survives a save round trip.
            if (cliente is null) return new SelectItemViewState(clienteId.Value, string.Empty);

            return new SelectItemViewState(cliente.ID, cliente.Nome);
        }

        internal static SelectViewState ConverterTipoEventoEnumParaViewState(int selecionadoPadraoId = 1)
        {
            // Each enum value becomes one option, with its integer value as the id and ObterNome
            // as the label.
            var opcoes = Enum.GetValues(typeof(TiposDeEventoEnum))
                    .Cast<TiposDeEventoEnum>()
                    .Select(tipoDeEvento => new SelectItemViewState((int)tipoDeEvento, tipoDeEvento.ObterNome()))
                    .ToList();
            var selecionado = opcoes.FirstOrDefault(i => i.Id == selecionadoPadraoId);
            // An id that matches no enum value gets an item with an empty label, which is appended
            // so the selection is always among the options. For example, 99 adds (99, "").
            if (selecionado is null)
            {
                selecionado = new SelectItemViewState(selecionadoPadraoId, string.Empty);
                opcoes.Add(selecionado);
            }
            return new SelectViewState(selecionado, opcoes);
        }

        internal static SelectViewState ConverterResponsavelParaViewState(int? colaboradorSelecionadoPadrao = null, int? clienteId = null)
        {
            // Zero counts as "nothing chosen" and is turned into null, so the session collaborator
            // becomes the default below.
            if (colaboradorSelecionadoPadrao == 0) colaboradorSelecionadoPadrao = null;
            var opcoes = ColaboradorService.ObterColaboradoresDisponiveis(clienteId)
                .Select(ConverterModelParaViewState).ToList();
            var selecionado = IncluirColaboradorSelecionadoPadrao(colaboradorSelecionadoPadrao ?? Sessao.sessao.ColaboradorId, opcoes);
            return new SelectViewState(selecionado, opcoes);
        }

        private static SelectItemViewState IncluirColaboradorSelecionadoPadrao(int colaboradorId, List<SelectItemViewState> colaboradores)
        {
            // The list passed in is mutated: when the wanted collaborator is not among those
            // available, it is appended.
            var colaboradorDeEventoEmEdicao = colaboradores.FirstOrDefault(c => c.Id == colaboradorId);
            if (colaboradorDeEventoEmEdicao is not null)
            {
                return colaboradorDeEventoEmEdicao;
            }

            // The collaborator is looked up by id so a responsible who is no longer in the
            // available list still shows by name. If that lookup finds nothing, the name is empty
            // but the id is kept.
            var responsavelDeEventoEmEdicao = ColaboradorService.ObterColaborador(colaboradorId);
            colaboradorDeEventoEmEdicao = new(colaboradorId, responsavelDeEventoEmEdicao?.Nome ?? string.Empty);
            colaboradores.Add(colaboradorDeEventoEmEdicao);
            return colaboradorDeEventoEmEdicao;
        }

        public static async Task<int> SalvarAsync(EdicaoEventoViewState viewState)
        {
            return await AppTask.Run(() =>
            {
                // An id above 0 means edit and loads the stored event. Otherwise a fresh Evento is
                // created and tied to the session's logged company.
                var evento = viewState.Id > 0
                    ? AgendaService.ObterEvento(viewState.Id)
                    : new Evento { EmpresaId = Sessao.sessao.EmpresaLogada.ID };

                // Choosing the empty client option clears ClienteId instead of saving a
                // placeholder id.
                evento.ClienteId = viewState.Cliente.OpcaoVazia ? null : viewState.Cliente.Id;
                evento.DataEvento = viewState.Horario;
                evento.ColaboradorId = viewState.Responsavel.Selecionado.Id;
                evento.Tipo = viewState.Tipo.Selecionado.Id;
                evento.Descricao = viewState.Detalhes;

                AgendaService.Salvar(evento);

                // The returned id is read after Salvar, so it reflects whatever the save left on
                // the event.
                return evento.ID;
            });
        }
    }

    public class EdicaoEventoViewState
    {
        public EdicaoEventoViewState(
            int id = 0,
            SelectItemViewState? cliente = null,
            DateTime? horario = null,
            SelectViewState? tipo = null,
            string detalhes = "",
            SelectViewState? responsavel = null,
            bool editavel = false)
        {
            Id = id;
            // A null part becomes a placeholder, so the properties are never null even for
            // CreatePlaceholder.
            Cliente = cliente ?? SelectItemViewState.CreatePlaceholder();
            // A missing time becomes DateTime.MaxValue, not the current date.
            Horario = horario ?? DateTime.MaxValue;
            Tipo = tipo ?? SelectViewState.CreatePlaceholder();
            Detalhes = detalhes;
            Responsavel = responsavel ?? SelectViewState.CreatePlaceholder();
            Editavel = editavel;
        }

        public int Id { get; }
        public SelectItemViewState Cliente { get; }
        public DateTime Horario { get; }
        public SelectViewState Tipo { get; }
        public string Detalhes { get; }
        public SelectViewState Responsavel { get; }
        public bool Editavel { get; }

        public static EdicaoEventoViewState CreatePlaceholder()
        {
            return new EdicaoEventoViewState();
        }

        /// <summary>
        /// Clonar keeps Editavel as the source held it.
        /// </summary>
        public EdicaoEventoViewState Clonar(
            int? id = null,
            SelectItemViewState? cliente = null,
            DateTime? horario = null,
            SelectViewState? tipo = null,
            string? detalhes = null,
            SelectViewState? responsavel = null)
        {
            // Each null argument keeps the current value, so Clonar can change fields but cannot
            // reset them. For example, Clonar(detalhes: "x") copies everything else unchanged.
            var clonedViewState = new EdicaoEventoViewState(
                id ?? Id,
                cliente ?? Cliente,
                horario ?? Horario,
                tipo ?? Tipo,
                detalhes ?? Detalhes,
                responsavel ?? Responsavel,
                Editavel);

            return clonedViewState;
        }
    }
}
