/*
 * Footer row of the grade list with two buttons, clear selection and remove quantities. On each
 * bind, both are enabled or disabled together from the view model. Clearing delegates to the view
 * model; removing awaits the view model and then reports success through the message presenter.
 */
namespace App.Droid.Pedidos.GradeV3
{
    using System;
    using Android.Views;
    using Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using Core.Infraestrutura;
    using Core.Infraestrutura.Utils;
    using Core.Pedidos.ViewModels;

    public class GradeV3RodapeViewHolder : RecyclerView.ViewHolder
    {
        private readonly IEdicaoGradeViewModel _edicaoGradeViewModel;
        private readonly IExibirMensagemGradeV3Presenter _exibirMensagemGradeV3Presenter;
        private readonly Button _botaoLimparSelecao;
        private readonly Button _botaoRemoverQuantidades;

        public GradeV3RodapeViewHolder(
            View itemView,
            IEdicaoGradeViewModel edicaoGradeViewModel,
            IExibirMensagemGradeV3Presenter exibirMensagemGradeV3Presenter)
            : base(itemView)
        {
            _edicaoGradeViewModel = edicaoGradeViewModel;
            _exibirMensagemGradeV3Presenter = exibirMensagemGradeV3Presenter;
            _botaoLimparSelecao = itemView.FindViewById<Button>(Resource.Id.botao_limpar_selecao);
            _botaoRemoverQuantidades = itemView.FindViewById<Button>(Resource.Id.botao_remover_quantidade);
            // Forcing visibility here overrides whatever the layout declares for the remove
            // button.
            _botaoRemoverQuantidades.Visibility = ViewStates.Visible;
        }

        public void AtualizarDados()
        {
            // Each button is unsubscribed before being subscribed, so repeated binds of one holder
            // leave exactly one handler per button.
            _botaoLimparSelecao.Click -= LimparSelecaoDosProdutos;
            _botaoLimparSelecao.Click += LimparSelecaoDosProdutos;
            _botaoRemoverQuantidades.Click -= AoRemoverQuantidadeDeProdutosSelecionados;
            _botaoRemoverQuantidades.Click += AoRemoverQuantidadeDeProdutosSelecionados;

            // Read on every bind, so the buttons change their enabled state only when this row is
            // bound again.
            var habilitarBotoes = _edicaoGradeViewModel.DeveHabilitarBotoesDoRodapeDosProdutos();
            _botaoLimparSelecao.Enabled = habilitarBotoes;
            _botaoRemoverQuantidades.Enabled = habilitarBotoes;
        }

        /// <summary>
        /// The success message is shown only after the removal task completes. An exception from
        /// the awaited call is only logged, as the clear-selection handler does, and the message
        /// is skipped.
        /// </summary>
        private async void AoRemoverQuantidadeDeProdutosSelecionados(object sender, EventArgs e)
        {
            // The handler is async void because event handlers cannot return a task, so this try
            // block is the only place its failures can be caught.
            try
            {
                await _edicaoGradeViewModel.RemoverQuantidadeDosSelecionados();
                _exibirMensagemGradeV3Presenter.Executar("Quantidade atualizada", TipoDaMensagem.MensagemDeSucesso);
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        private void LimparSelecaoDosProdutos(object sender, EventArgs e)
        {
            _edicaoGradeViewModel.LimparSelecaoDosProdutos().TentarExecutar();
        }
    }
}
