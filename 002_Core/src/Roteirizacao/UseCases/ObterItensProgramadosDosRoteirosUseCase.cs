using Core.Agenda;
using Core.Agenda.UI;
using Core.Clientes;
using Core.Clientes.Atendimentos;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Roteirizacao.Gateways;
using Core.Sincronizacao;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Roteirizacao.UseCases
{
    /// <summary>
    /// Builds the scheduled visits from active route plans for the agenda, leaving out visits
    /// already recorded as events.
    /// </summary>
    public class ObterItensProgramadosDosRoteirosUseCase
    {
        private readonly ObterDatasDosRoteirosUseCase _obterDatasDosRoteirosUseCase;
        private readonly ObterRoteirosAtivosDoUsuarioUseCase _obterRoteirosAtivosDoUsuarioUseCase;
        private readonly ObterRoteiroClienteUseCase _obterRoteiroClienteUseCase;
        private readonly IClienteGateway _clienteGateway;
        private readonly IColaboradorGateway _colaboradorGateway;
        private readonly IColaboradorClienteGateway _colaboradorClienteGateway;

        public ObterItensProgramadosDosRoteirosUseCase(ObterDatasDosRoteirosUseCase obterDatasDosRoteirosUseCase,
            IColaboradorGateway colaboradorGateway,
            ObterRoteirosAtivosDoUsuarioUseCase obterRoteirosAtivosDoUsuarioUseCase,
            ObterRoteiroClienteUseCase obterRoteiroClienteUseCase,
            IClienteGateway clienteGateway,
            IColaboradorClienteGateway colaboradorClienteGateway)
        {
            _obterDatasDosRoteirosUseCase = obterDatasDosRoteirosUseCase;
            _colaboradorGateway = colaboradorGateway;
            _obterRoteirosAtivosDoUsuarioUseCase = obterRoteirosAtivosDoUsuarioUseCase;
            _obterRoteiroClienteUseCase = obterRoteiroClienteUseCase;
            _clienteGateway = clienteGateway;
            _colaboradorClienteGateway = colaboradorClienteGateway;
        }

        public List<ItemProgramadoAgendaViewState> Executar(FiltroDaAgenda filtro)
        {
            // A filter on any contact type other than visit cannot match route items.
            if (NaoContemVisita(filtro)) return new List<ItemProgramadoAgendaViewState>();

            var roteiros = _obterRoteirosAtivosDoUsuarioUseCase.Executar(filtro.IdDosResponsaveis,
                                                                                 Sessao.sessao.EmpresaLogada.ID);

            // A route filter of zero means all active plans.
            if (filtro.IdRoteiro != 0)
                roteiros = roteiros.Where(r => r.ID == filtro.IdRoteiro).ToList();

            // Requires DataInicio and DataFim to have values. Value throws otherwise.
            var datasDos_roteiros = _obterDatasDosRoteirosUseCase.Executar(roteiros, filtro.DataInicio.Value, filtro.DataFim.Value);
            // Events in the period, reduced to keys so each computed visit is checked in constant
            // time.
            var hashsDosEventosRealizados = ObterHashsDosEventosRealizados(Sessao.sessao.EmpresaLogada.ID, filtro.DataInicio.Value, filtro.DataFim.Value);
            // The caches are shared across all plans in this call, so each client, seller and
            // access check is looked up once.
            Dictionary<int, Cliente> clientesCache = new Dictionary<int, Cliente>();
            Dictionary<int, Colaborador> colaboradoresCache = new Dictionary<int, Colaborador>();
            Dictionary<string, bool> acessoColaboradorClienteCache = new Dictionary<string, bool>();

            List<ItemProgramadoAgendaViewState> viewStates = new List<ItemProgramadoAgendaViewState>();

            foreach (var roteiro in datasDos_roteiros)
            {
                var itensDoRoteiro = ObterItensDoRoteiro(roteiro.Key, roteiro.Value, hashsDosEventosRealizados,
                                                         clientesCache, colaboradoresCache, acessoColaboradorClienteCache,
                                                         filtro.IdDosClientes.Cast<int>().ToList());
                viewStates.AddRange(itensDoRoteiro);
            }

            return viewStates;
        }

        private static bool NaoContemVisita(FiltroDaAgenda filtro)
        {
            return filtro.MeioDeContato.HasValue && filtro.MeioDeContato != TiposDeEventoEnum.Visita;
        }

        private List<ItemProgramadoAgendaViewState> ObterItensDoRoteiro(Roteiro roteiro, List<DateTime> roteiroDatas,
            HashSet<string> hashsDosEventosRealizados,
            Dictionary<int, Cliente> clientesCache, Dictionary<int, Colaborador> colaboradoresCache,
            Dictionary<string, bool> acessoColaboradorClienteCache, List<int> idsDosClientesDoFiltro)
        {
            List<RoteiroCliente> roteiroClientes = _obterRoteiroClienteUseCase
                .Executar(roteiro.ID, idsDosClientesDoFiltro);

            List<ItemProgramadoAgendaViewState> viewStates = new List<ItemProgramadoAgendaViewState>();

            foreach (DateTime data in roteiroDatas)
            {
                // Produces one item per date and client, dates in outer order.
                foreach (var roteiroCliente in roteiroClientes)
                {
                    Colaborador colaborador = ObterColaborador(colaboradoresCache, roteiro);

                    // Clients the seller cannot access are skipped before the client is loaded.
                    if (!ColaboradorTemAcessoAoCliente(colaborador,
                                                       roteiroCliente.ClienteId,
                                                       acessoColaboradorClienteCache))
                        continue;

                    Cliente cliente = ObterCliente(clientesCache, roteiroCliente);

                    // Missing or deleted clients are never shown.
                    if (cliente == null || cliente.Excluido) continue;

                    // Must use the same fields and format as the keys built from stored events, or
                    // visits already done reappear.
                    string hash = GerarHash(Sessao.sessao.EmpresaLogada.ID, roteiroCliente.ClienteId, roteiro.RecorrenciaId,
                                            roteiro.ColaboradorId, data);

                    if (hashsDosEventosRealizados.Contains(hash)) continue;

                    // Item id stays 0 until the visit is saved as an event.
                    ItemProgramadoAgendaViewState viewState = CriarViewState(data: data, cliente: cliente,
                                                                             colaborador: colaborador, ordem: roteiroCliente.Ordem,
                                                                             roteiro: roteiro);
                    viewStates.Add(viewState);
                }
            }

            return viewStates;
        }

        private ItemProgramadoAgendaViewState CriarViewState(DateTime data, Cliente cliente, Roteiro roteiro,
                                                             IColaborador colaborador, int ordem)
        {
            // A null client gives an empty map address.
            string enderecoParaMapa = cliente != null ?
                Formatacao.EnderecoParaMapa(cliente.Rua, cliente.Numero, cliente.Bairro, cliente.Cidade, cliente.Estado, cliente.CEP) : string.Empty;

            return new ItemProgramadoAgendaViewState(
                sumario: new ItemSumarioAgendaViewState(
                             id: 0,
                             horario: data,
                             tipo: TiposDeEventoEnum.Visita,
                             idDoCliente: cliente?.ID,
                             nomeDoCliente: cliente?.Nome ?? string.Empty,
                             nomeDoRoteiro: roteiro.Nome,
                             idDoResponsavel: colaborador?.ID ?? 0,
                             nomeDoResponsavel: colaborador?.Nome ?? string.Empty,
                             telefone: cliente?.PrimeiroTelefone ?? string.Empty,
                             endereco: enderecoParaMapa),
                realizado: false,
                idDoAtendimento: null,
                situacaoDaVisita: SituacaoDaVisita.VisitaProgramada,
                excluido: false,
                editavel: false,
                recorrenciaId: roteiro.RecorrenciaId,
                ordem: ordem);
        }

        /// <summary>
        /// Gets a client through the per-call cache. A null result is cached too, so a missing
        /// client is looked up once.
        /// </summary>
        private Cliente ObterCliente(Dictionary<int, Cliente> clientes, RoteiroCliente roteiroCliente)
        {
            if (clientes.TryGetValue(roteiroCliente.ClienteId, out Cliente cliente))
            {
                return cliente;
            }

            cliente = (Cliente)_clienteGateway.ObterPorID(roteiroCliente.ClienteId);
            clientes.Add(roteiroCliente.ClienteId, cliente);
            return cliente;
        }

        /// <summary>
        /// Gets the seller through the per-call cache.
        /// </summary>
        private Colaborador ObterColaborador(Dictionary<int, Colaborador> colaboradores, Roteiro roteiro)
        {
            if (colaboradores.TryGetValue(roteiro.ColaboradorId, out Colaborador colaborador))
            {
                return colaborador;
            }

            colaborador = (Colaborador)_colaboradorGateway.BuscarPorId(roteiro.ColaboradorId);
            colaboradores.Add(colaborador.ID, colaborador);
            return colaborador;
        }

        /// <summary>
        /// Sellers without client blocking reach every client. Otherwise the answer is cached per
        /// seller and client pair.
        /// </summary>
        private bool ColaboradorTemAcessoAoCliente(Colaborador colaborador, int clienteId,
            Dictionary<string, bool> acessoColaboradorClienteCache)
        {
            if (!colaborador.BloquearClientes) return true;

            string hash = GerarHashColaboradorCliente(colaborador.ID, clienteId);

            if (acessoColaboradorClienteCache.TryGetValue(hash, out bool possuiAcesso))
                return possuiAcesso;

            possuiAcesso = _colaboradorClienteGateway.PossuiAcesso(colaborador.ID, clienteId);

            acessoColaboradorClienteCache[hash] = possuiAcesso;

            return possuiAcesso;
        }

        /// <summary>
        /// Keys of the events recorded in the period, for the whole logged-in company.
        /// </summary>
        private HashSet<string> ObterHashsDosEventosRealizados(int empresaId, DateTime dataInicial, DateTime dataFinal)
        {
            return new HashSet<string>(
                Agenda.Gateways.EventoGateway.ObterEventosPorPeriodo(empresaId, dataInicial, dataFinal)
                .Select(e => GerarHash(e.EmpresaId, e.ClienteId, e.RecorrenciaId, e.ColaboradorId, e.DataEvento))
                .ToList()); ;
        }

        /// <summary>
        /// Key built from company, client, recurrence, seller and date-time. Null ids give empty
        /// segments, e.g. "1__5_7_&lt;date&gt;".
        /// </summary>
        private string GerarHash(int empresaId, int? clienteId, int? recorrenciaId, int colaboradorId, DateTime dataEvento)
        {
            return $"{empresaId}_{clienteId}_{recorrenciaId}_{colaboradorId}_{dataEvento}";
        }

        /// <summary>
        /// Cache key such as "7_42" for seller 7 and client 42.
        /// </summary>
        private string GerarHashColaboradorCliente(int colaboradorId, int clienteId)
        {
            return $"{colaboradorId}_{clienteId}";
        }
    }
}
