/*
 * View model for a form field that selects a client. It navigates to a client picker, and when
 * given a client id it loads that client off the UI thread and shows its names. Id drives
 * Preenchido, and the loading state of the select command drives Label, both through reactive
 * bindings set up in the constructor. The selected id can be saved to serialization info and later
 * restored by running the select command again.
 */
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI.Navegacao;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Core.Clientes.UI
{
    public sealed class CampoEdicaoSelecaoClienteViewModel : ReactiveObject
    {
        /// <summary>
        /// Ids above this value count as a selected client.
        /// </summary>
        private const int IdVazio = 0;

        public const string LabelPadrao = "Selecionar cliente";
        public const string LabelCarregandoCliente = "Aguarde...";
        /// <summary>
        /// The key name equals the constant's own identifier.
        /// </summary>
        public const string ClienteIdPreservado = nameof(ClienteIdPreservado);

        /// <summary>
        /// Lists the keys that Preservar writes and RestaurarAsync looks for.
        /// </summary>
        public IEnumerable<string> ChavesDeRestauracao { get; } = new[]
        {
            ClienteIdPreservado,
        };

        private int _id;
        public int Id
        {
            get => _id;
            private set => this.RaiseAndSetIfChanged(ref _id, value);
        }

        private string _nome;
        public string Nome
        {
            get => _nome;
            private set => this.RaiseAndSetIfChanged(ref _nome, value);
        }

        private string _razaoSocial;
        public string RazaoSocial
        {
            get => _razaoSocial;
            private set => this.RaiseAndSetIfChanged(ref _razaoSocial, value);
        }

        /// <summary>
        /// Label only ever switches between the default text and the loading text; it never shows
        /// the client's name.
        /// </summary>
        private string _label = LabelPadrao;
        public string Label
        {
            get => _label;
            private set => this.RaiseAndSetIfChanged(ref _label, value);
        }

        private bool _preenchido = false;
        public bool Preenchido
        {
            get => _preenchido;
            private set => this.RaiseAndSetIfChanged(ref _preenchido, value);
        }

        public ReactiveCommand<Unit, Unit> ApresentarSelecaoDeClientesCommand { get; }
        public ReactiveCommand<int, Unit> SelecionarClienteCommand { get; }

        private readonly NavegacaoService<Unit> _navegacaoSelecaoDeClientes;


        /// <summary>
        /// Both commands must exist before BindLabel runs, because it subscribes to the select
        /// command's IsExecuting.
        /// </summary>
        public CampoEdicaoSelecaoClienteViewModel(NavegacaoService<Unit> navegacaoSelecaoDeClientes)
        {
            _navegacaoSelecaoDeClientes = navegacaoSelecaoDeClientes;

            ApresentarSelecaoDeClientesCommand = ReactiveCommand.CreateFromTask(ApresentarSelecaoDeClientesAsync);

            SelecionarClienteCommand = ReactiveCommand.CreateFromTask<int>(SelecionarClienteAsync);
            BindLabel();
            BindPreenchido();
        }


        /// <summary>
        /// Saves the id even when it is zero.
        /// </summary>
        public void Preservar(SerializationInfo info) =>
            info.AddValue(ClienteIdPreservado, Id);

        /// <summary>
        /// Awaits the select command for the matching entry, so the restored client is fully loaded
        /// before this task completes.
        /// </summary>
        public async Task RestaurarAsync(SerializationInfo info)
        {
            foreach (SerializationEntry pair in info)
            {
                if (pair.Name == ClienteIdPreservado)
                {
                    await SelecionarClienteCommand.Execute(info.GetInt32(pair.Name));
                }
            }
        }

        private void BindLabel()
        {
            // Shows the loading text while a selection is running and returns to the default text
            // when it finishes or fails.
            SelecionarClienteCommand.IsExecuting
                                    .Select(isExecuting => isExecuting ? LabelCarregandoCliente : LabelPadrao)
                                    .BindTo(this, vm => vm.Label);
        }
        private void BindPreenchido()
        {
            // Fires whenever Id changes, including the reset to zero done by Limpar.
            this.WhenAnyValue(vm => vm.Id)
                .Select(id => id > IdVazio)
                .BindTo(this, vm => vm.Preenchido);
        }

        /// <summary>
        /// Loads the client on a background task through AppTask. If no client is found, the
        /// current selection stays as it was.
        /// </summary>
        private async Task SelecionarClienteAsync(int clienteId)
        {
            var cliente = await AppTask.Run(() => ClienteService.ObterCliente(clienteId: clienteId));

            if (cliente is null)
                return;

            // Clears the old values first, so a partial previous selection never mixes with the
            // new one. Reselecting the same client also resets Id briefly to zero.
            Limpar();

            Nome = cliente.NomeFantasia;
            RazaoSocial = cliente.RazaoSocial;

            // When the trade name is blank, the legal name takes its place. For example,
            // NomeFantasia "" with RazaoSocial "Acme Ltda" gives Nome "Acme Ltda" and RazaoSocial
            // "".
            if (string.IsNullOrWhiteSpace(Nome))
            {
                Nome = RazaoSocial;
                RazaoSocial = string.Empty;
            }

            // Set last, so Preenchido turns true only after both names are in place.
            Id = clienteId;
        }

        private async Task ApresentarSelecaoDeClientesAsync()
        {
            await _navegacaoSelecaoDeClientes.NavegarAsync(Unit.Default);
        }

        /// <summary>
        /// Resetting Id to zero makes Preenchido false through the binding; Label is left
        /// untouched.
        /// </summary>
        public void Limpar()
        {
            Nome = string.Empty;
            RazaoSocial = string.Empty;
            Id = default;
        }
    }
}
