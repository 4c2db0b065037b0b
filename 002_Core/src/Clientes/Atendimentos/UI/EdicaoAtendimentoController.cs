/*
 * Builds the view state for creating or editing an atendimento and saves it back, running each
 * step inside AppTask.Run. A new record starts with id 0, no client, the current time, the
 * event-type options and the result options. An existing one is loaded by id and converted; a
 * missing record or a failed conversion is logged and replaced by a placeholder. Result options
 * come from EdicaoResultadoAtendimentoController with an empty option in front.
 * EdicaoAtendimentoParametros says which record the screen opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Agenda.UI.EdicaoEvento;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;

namespace Core.Clientes.Atendimentos.UI
{
    public static class EdicaoAtendimentoController
    {
        public static async Task<EdicaoAtendimentoViewState> ObterViewStateParaCadastroAsync()
        {
            return await AppTask.Run(() =>
            {
                return new EdicaoAtendimentoViewState(0, null, DateTime.Now, EdicaoEventoController.ConverterTipoEventoEnumParaViewState(), ConverterResultadosAtendimentoParaViewState(), String.Empty);
            });
        }

        public static async Task<EdicaoAtendimentoViewState> ObterViewStateParaEdicaoAsync(int id)
        {
            return await AppTask.Run(() =>
            {
                var atendimento = AtendimentoService.ObterAtendimento(id);

                // A missing atendimento is logged with its id and answered with a placeholder
                // instead of throwing.
                if (atendimento == null)
                {
                    DevLogGateway.LogarErro(new Exception("Evento não encontrado"), new Dictionary<string, string>
                    {
                        {"Model", "atendimento"},
                        {"Método", nameof(ObterViewStateParaEdicaoAsync)},
                        {"ID", id.ToString()},
                    });
                    return EdicaoAtendimentoViewState.CreatePlaceholder();
                }

                return ConverterModelParaViewState(atendimento);
            });
        }

        #region Converter Atendimento

        private static EdicaoAtendimentoViewState ConverterModelParaViewState(Atendimento atendimento)
        {
            // Any failure while converting is logged with the atendimento id and replaced by a
            // placeholder view state.
            try
            {
                // DataFim is shown as the atendimento's time, matching SalvarAsync, which writes
                // the same value to both dates.
                return new EdicaoAtendimentoViewState(atendimento.ID,
                                                      atendimento.ClienteId,
                                                      atendimento.DataFim,
                                                      EdicaoEventoController.ConverterTipoEventoEnumParaViewState(atendimento.Tipo),
                                                      ConverterResultadosAtendimentoParaViewState(atendimento.ResultadoId),
                                                      atendimento.Descricao);
            }

            catch (Exception e)
            {
                DevLogGateway.LogarErro(e, new Dictionary<string, string>
                {
                    {"Model", "atendimento"},
                    {"ID", atendimento?.ID.ToString() ?? string.Empty},
                });
                return EdicaoAtendimentoViewState.CreatePlaceholder();
            }
        }

        static SelectViewState ConverterResultadosAtendimentoParaViewState(int? selecionadoPadrao = null)
        {
            var opcoesDeResultado = ObterResultadoAtendimentoViewStatesDoController(selecionadoPadrao).ToList();
            // The empty option always goes first, so the list has at least one item and First
            // below cannot fail.
            opcoesDeResultado.Insert(0, SelectItemViewState.CreateOpcaoVazia(null));
            
            // The preselected id wins when it is among the options; otherwise the empty option at
            // index 0 is chosen. With selecionadoPadrao 7 and no result 7 listed, the empty option
            // is selected.
            var itemSelecionado = opcoesDeResultado
                .FirstOrDefault(v => v.Id == selecionadoPadrao)
                ?? opcoesDeResultado.First();

            var resultadoViewState = new SelectViewState(itemSelecionado, opcoesDeResultado.ToList());

            return resultadoViewState;
        }

        private static IEnumerable<SelectItemViewState> ObterResultadoAtendimentoViewStatesDoController(int? selecionadoPadrao = null)
        {
            // The preselected id is passed with an empty name, or null when there is none. Each
            // returned result becomes a select item with its Id and Nome.
            return EdicaoResultadoAtendimentoController
                .ObterResultadosAtendimentoComOResultadoSelecionado(selecionadoPadrao == null ? null : new ResultadoAtendimentoViewState(selecionadoPadrao.Value, string.Empty))
                .Select(r => new SelectItemViewState(r.Id, r.Nome));
        }

        #endregion

        public static async Task<int> SalvarAsync(EdicaoAtendimentoViewState viewState)
        {
            return await AppTask.Run(() =>
            {
                // An id of zero or less means a new atendimento owned by the logged-in empresa and
                // colaborador. A positive id reloads the stored record, so fields not set below
                // keep their values.
                var atendimento = viewState.Id <= 0
                    ? new Atendimento
                    {
                        EmpresaId = Sessao.sessao.EmpresaLogada.ID,
                        ColaboradorId = Sessao.sessao.ColaboradorId,
                    }
                    : AtendimentoService.ObterAtendimento(viewState.Id);

                atendimento.ClienteId = viewState.ClienteId;
                atendimento.DataFim = viewState.Horario;
                // Both dates get the chosen time, so every atendimento saved here has DataFim set
                // and counts as closed in AtendimentoService.
                atendimento.DataInicio = viewState.Horario;
                atendimento.Tipo = viewState.Tipo.Selecionado.Id;
                // Choosing the empty option clears the result; otherwise the selected option's id
                // is stored.
                atendimento.ResultadoId = viewState.Resultado.Selecionado.OpcaoVazia ? (int?)null : viewState.Resultado.Selecionado.Id;
                atendimento.Descricao = viewState.Detalhes;


                AtendimentoService.Salvar(atendimento);

                return atendimento.ID;
            });
        }
    }
    
    /// <summary>
    /// Says which record the edit screen opens. MakeCadastro leaves AtendimentoId 0 for a new
    /// atendimento of a client; MakeEdicao leaves ClienteId 0 for an existing one.
    /// </summary>
    public sealed class EdicaoAtendimentoParametros
    {
        public EdicaoAtendimentoParametros(int atendimentoId = 0, int clienteId = 0)
        {
            AtendimentoId = atendimentoId;
            ClienteId = clienteId;
        }
        
        public int AtendimentoId { get; }
        public int ClienteId { get; }

        public static EdicaoAtendimentoParametros MakeCadastro(int clienteId)
        {
            return new EdicaoAtendimentoParametros(0, clienteId);
        }

        public static EdicaoAtendimentoParametros MakeEdicao(int atendimentoId)
        {
            return new EdicaoAtendimentoParametros(atendimentoId, 0);
        }
    }
}
