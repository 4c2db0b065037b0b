/*
 * Edits the agenda filter and turns it into a FiltroDaAgenda that is passed on for navigation. The
 * constructor wires the fields and commands, then starts InitAsync, which loads the incoming
 * parameters into the client, contact-medium, route, period and responsible-user selectors.
 * Preservar writes each selection under a fixed key, and RestaurarAsync reads those keys back only
 * after Initialization has finished, so the loaded parameters cannot overwrite the restored
 * values. AplicarAsync copies the filled fields into a fresh initial filter and rejects periods
 * longer than 365 days with an alert. The client selection also narrows the responsible-user
 * options, so those options are refreshed whenever the client changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Core.Clientes.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.UI.Navegacao;
using Core.Infraestrutura.Utils;
using ReactiveUI;

namespace Core.Agenda.UI
{
    public sealed class FiltroAgendaViewModel : ReactiveObject
    {
        public const string ValidacaoPeriodoMaiorQueUmAno = "O período deve ser no máximo 1 ano";
        public SelectViewModel MeioDeContato { get; } = new SelectViewModel("Meio de contato", true);
        public SelectViewModel Roteiro { get; } = new SelectViewModel("Roteiros", true);

        public SelectItemViewModel PeriodoOpcaoEsteMes = new SelectItemViewModel((int) PeriodoDoFiltroDaAgenda.EsteMes, "Este mês", 0, false);
        public SelectItemViewModel PeriodoOpcaoUltimoMes = new SelectItemViewModel((int) PeriodoDoFiltroDaAgenda.UltimoMes, "Último mês", 0, false);
        public SelectItemViewModel PeriodoOpcaoPersonalizada = new SelectItemViewModel((int) PeriodoDoFiltroDaAgenda.Personalizado, "Personalizado", 0, true);
        public CampoEdicaoDataViewModel PeriodoInicial { get; } = new CampoEdicaoDataViewModel("De", DateTime.Today);
        public CampoEdicaoDataViewModel PeriodoFinal { get; } = new CampoEdicaoDataViewModel("Até", DateTime.Today);

        public SelectViewModel Responsavel { get; } = new SelectViewModel("Usuário Responsável", true);

        /// <summary>
        /// True only when the logged company's plan is one of the two listed codes. The value is
        /// read once, when the view model is built, so later plan changes are not seen.
        /// </summary>
        public bool PossuiAcessoAoRoteiro { get; } = new[] { "O", "H" }.Contains(Sessao.sessao.EmpresaLogada.Plano);

        private readonly IAlertView _alertView;

        public FiltroAgendaViewModel(
            FiltroDaAgenda parametros,
            NavegacaoService<Unit> navegacaoSelecaoDeClientes,
            NavegacaoService<FiltroDaAgenda> navegacaoAplicarFiltro,
            IAlertView alertView)
        {
            this.Parametros = parametros;
            NavegacaoAplicarFiltro = navegacaoAplicarFiltro;
            _alertView = alertView;
            Cliente = new CampoEdicaoSelecaoClienteViewModel(navegacaoSelecaoDeClientes);

            Periodo = new SelectViewModel("Período", false);
            Periodo.AdicionarItens(PeriodoOpcaoEsteMes, PeriodoOpcaoUltimoMes, PeriodoOpcaoPersonalizada);
            // This binding must exist before InitAsync selects the stored period, so the date
            // fields start enabled or disabled correctly.
            BindHabilitarCamposDeDataQuandoPeriodoPersonalizado();

            AplicarCommand = ReactiveCommand.CreateFromTask(AplicarAsync);
            LimparCommand = ReactiveCommand.CreateFromTask(LimparAsync);
            // The button runs LimparCommand, so clearing from the button and from the command
            // follow the same path.
            LimparFiltros = new BotaoViewModel("Limpar filtros", async () => await LimparCommand.Execute());
            SelecionarPeriodoCommand = ReactiveCommand.CreateFromTask<PeriodoDoFiltroDaAgenda>(SelecionarPeriodoAsync);
            SelecionarClienteCommand = ReactiveCommand.CreateFromTask<int>(SelecionarClienteAsync);

            // Starts the load without awaiting it, because a constructor cannot await.
            // RestaurarAsync awaits this task before applying any saved state.
            Initialization = InitAsync();

        }

        public Task Initialization { get; }

        /// <summary>
        /// These keys must match the names written in Preservar and switched on in RestaurarAsync.
        /// Cliente contributes its own keys.
        /// </summary>
        public IEnumerable<string> ChavesDeRestauracao => new[] {"MeioDeContato", "Periodo", "PeriodoInicial", "PeriodoFinal", "Responsavel", "Roteiro"}.Concat(Cliente.ChavesDeRestauracao);

        public FiltroDaAgenda Parametros { get; }

        public CampoEdicaoSelecaoClienteViewModel Cliente { get; }

        public SelectViewModel Periodo { get; }

        public BotaoViewModel LimparFiltros { get; }

        public NavegacaoService<FiltroDaAgenda> NavegacaoAplicarFiltro { get; }

        public ReactiveCommand<Unit, Unit> AplicarCommand { get; }

        public ReactiveCommand<Unit, Unit> LimparCommand { get; }

        public ReactiveCommand<PeriodoDoFiltroDaAgenda, Unit> SelecionarPeriodoCommand { get; }

        public ReactiveCommand<int, Unit> SelecionarClienteCommand { get; }

        private void BindHabilitarCamposDeDataQuandoPeriodoPersonalizado()
        {
            // Whenever the selected period changes, the start and end date fields are enabled only
            // for Personalizado. For example, picking "Este mês" disables both date fields.
            Periodo
                .ItemSelecionadoObservable
                .Select(p => (PeriodoDoFiltroDaAgenda) p.ItemId)
                .Select(p => p == PeriodoDoFiltroDaAgenda.Personalizado)
                .Subscribe(habilitado => PeriodoInicial.Habilitado = PeriodoFinal.Habilitado = habilitado);
        }

        private async Task InitAsync()
        {
            await LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            // Only the first client id is used. An empty list gives null, so no client is
            // selected.
            var clienteId = Parametros.IdDosClientes.FirstOrDefault();
            if (clienteId != null)
                await Cliente.SelecionarClienteCommand.Execute(clienteId.Value);

            var meioDeContatoViewModelState = await FiltroAgendaController.ObterViewStateDeMeioDeContatoAsync(Parametros.MeioDeContato);
            MeioDeContato.AtualizarViewState(meioDeContatoViewModelState);

            var meioRoteiroViewModelState = await FiltroAgendaController.ObterViewStateDeMeioDosRoteirosAsync(Parametros.IdRoteiro);
            Roteiro.AtualizarViewState(meioRoteiroViewModelState);

            Periodo.SelecionarItemOuDefault((int) Parametros.Periodo);
            PeriodoInicial.Valor = Parametros.DataInicio;
            PeriodoFinal.Valor = Parametros.DataFim;

            // The client id is passed so the responsible-user options can depend on the client,
            // and the null case has no client.
            var responsavelViewModelState = await FiltroAgendaController.ObterViewStateDeResponsavelAsync(Parametros.IdDosResponsaveis, clienteId);
            Responsavel.AtualizarViewState(responsavelViewModelState);
        }

        #region Preservação e Restauração
        public void Preservar(SerializationInfo info)
        {
            Cliente.Preservar(info);
            // These Selecionado.Id reads assume each selector has a current item.
            info.AddValue("MeioDeContato", MeioDeContato.Selecionado.Id);
            info.AddValue("Periodo", Periodo.Selecionado.Id);
            // A date is stored as ticks only when it has a value. A missing key leaves the value
            // that was loaded in InitAsync.
            if (PeriodoInicial.Valor.HasValue)
                info.AddValue("PeriodoInicial", PeriodoInicial.Valor.Value.Ticks);
            if (PeriodoFinal.Valor.HasValue)
                info.AddValue("PeriodoFinal", PeriodoFinal.Valor.Value.Ticks);
            info.AddValue("Responsavel", Responsavel.Selecionado.Id);
            info.AddValue("Roteiro", Roteiro.Selecionado.Id);
        }

        public void Restaurar(SerializationInfo info)
        {
            // Starts RestaurarAsync without awaiting it and hands the task to
            // TaskExceptions.TentarExecutar, so this method returns before restoring ends.
            TaskExceptions.TentarExecutar(RestaurarAsync(info));
        }

        public async Task RestaurarAsync(SerializationInfo info)
        {
            await Initialization;

            // The client is restored first so the responsible-user options are rebuilt for that
            // client before the saved responsible user is selected from them.
            await Cliente.RestaurarAsync(info);
            await AtualizarResponsaveisSelecionaveisAsync();
            // Only the keys present in info are applied, and unknown keys are ignored. The dates
            // are rebuilt from ticks, so the restored DateTime has Kind Unspecified.
            foreach (var entry in info)
            switch (entry.Name)
            {
                case "MeioDeContato":
                    MeioDeContato.SelecionarItemOuDefault(info.GetInt32("MeioDeContato"));
                    break;
                case "Periodo":
                    Periodo.SelecionarItemOuDefault(info.GetInt32("Periodo"));
                    break;
                case "PeriodoInicial":
                    PeriodoInicial.Valor = new DateTime(info.GetInt64("PeriodoInicial"));
                    break;
                case "PeriodoFinal":
                    PeriodoFinal.Valor = new DateTime(info.GetInt64("PeriodoFinal"));
                    break;
                case "Responsavel":
                    Responsavel.SelecionarItemOuDefault(info.GetInt32("Responsavel"));
                    break;
                case "Roteiro":
                    Roteiro.SelecionarItemOuDefault(info.GetInt32("Roteiro"));
                    break;
            }
        }
        #endregion
        #region Implementação Comandos
        async Task AplicarAsync()
        {
            // Starts from the initial filter and overrides only what the user filled. Period and
            // dates are always copied, and they may be null.
            var filtro = FiltroDaAgenda.CriarFiltroInicial();

            if (Cliente.Preenchido)
                filtro.IdDosClientes.Add(Cliente.Id);
            if (MeioDeContato.Preenchido)
                filtro.MeioDeContato = (TiposDeEventoEnum)MeioDeContato.Selecionado.Id;
            filtro.Periodo = (PeriodoDoFiltroDaAgenda) Periodo.Selecionado.Id;
            filtro.DataInicio = PeriodoInicial.Valor;
            filtro.DataFim = PeriodoFinal.Valor;
            if (Responsavel.Preenchido)
                filtro.IdDosResponsaveis.Add(Responsavel.Selecionado.Id);
            if (Roteiro.Preenchido)
                filtro.IdRoteiro = Roteiro.Selecionado.Id;
            
            // An invalid filter has already shown an alert inside ValidarFiltro, so the method
            // just stops without navigating.
            if (!ValidarFiltro(filtro))
            {
                return;
            }
            
            await NavegacaoAplicarFiltro.NavegarAsync(filtro);
        }

        private bool ValidarFiltro(FiltroDaAgenda filtro)
        {
            // Subtracting nullable dates gives null when either date is missing, and such a filter
            // passes. TotalDays keeps fractions: 365 days passes, 365.5 or 366 days fails, so a
            // full leap-year span is rejected.
            var periodoDoFiltro = filtro.DataFim - filtro.DataInicio;
            if (periodoDoFiltro != null && periodoDoFiltro.Value.TotalDays > 365)
            {
                ExibirAlertarDePeriodoInvalido();
                return false;
            }
            return true;
        }

        Task LimparAsync()
        {
            var filtroInicial = FiltroDaAgenda.CriarFiltroInicial();
            // The selectors and dates are reset to the initial filter's values. Nothing is
            // navigated, so the user must still apply the filter.
            Responsavel.Reiniciar();
            Cliente.Limpar();
            MeioDeContato.Reiniciar();
            Periodo.SelecionarItemOuDefault((int) filtroInicial.Periodo);
            PeriodoInicial.Valor = filtroInicial.DataInicio;
            PeriodoFinal.Valor = filtroInicial.DataFim;
            Roteiro.Reiniciar();
            return Task.CompletedTask;
        }

        Task SelecionarPeriodoAsync(PeriodoDoFiltroDaAgenda periodo)
        {
            // The dates come from the chosen period's own start and end, which overwrite any
            // values typed earlier.
            Periodo.SelecionarItem((int) periodo);
            PeriodoInicial.Valor = periodo.ObterDataInicio();
            PeriodoFinal.Valor = periodo.ObterDataFim();
            return Task.CompletedTask;
        }

        async Task SelecionarClienteAsync(int clienteId)
        {
            await Cliente.SelecionarClienteCommand.Execute(clienteId);
            // Must run after the client is set, because the responsible-user query uses
            // Cliente.Id.
            await AtualizarResponsaveisSelecionaveisAsync();
        }
        #endregion

        async Task AtualizarResponsaveisSelecionaveisAsync()
        {
            // The current responsible id is sent so the controller can build options that take the
            // present selection into account.
            var responsaveisViewState = await FiltroAgendaController.ObterResponsaveisSelecionaveisAsync(Responsavel.Selecionado.Id, Cliente.Id);
            Responsavel.AtualizarViewState(responsaveisViewState);
        }

        void ExibirAlertarDePeriodoInvalido()
        {
            _alertView.ExibirMensagem("Filtro Inválido", ValidacaoPeriodoMaiorQueUmAno, "Ok");
        }
    }
}
