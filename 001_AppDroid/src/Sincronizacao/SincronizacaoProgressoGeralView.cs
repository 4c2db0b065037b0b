/*
 * Drives the overall sync progress bar and its status and elapsed-time labels. The constructor
 * finds the three widgets, shows the current status and progress, then subscribes to the status,
 * timer and progress events. NotificarOnDestroy unsubscribes the same three. Progress values go
 * through the write-only Progresso property, which animates the bar. The three Notificar methods
 * tint all three widgets with a single color resource.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.Interpolator.View.Animation;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao.UI;
using Java.Sql;
using ProgressBar = Android.Widget.ProgressBar;
using Stream = System.IO.Stream;
using TextView = Android.Widget.TextView;
using System.Reactive.Disposables;

namespace App.Droid.Sincronizacao
{
    public class SincronizacaoProgressoGeralView
    {
        private readonly ProgressBar _progresso;
        private readonly TextView _status;
        private readonly TextView _tempo;

        private SincronizacaoProgressoGeralViewModel _viewModel;

        private readonly CompositeDisposable _assinaturas = new CompositeDisposable();

        private Context Context => _progresso.Context;
        private TimerViewModel TimerViewModel => _viewModel.Timer;

        /// <summary>
        /// Write-only: setting it starts an animation instead of storing a value, so there is
        /// nothing to read back.
        /// </summary>
        public int Progresso { set => AtribuirProgressoComAnimacao(value); }

        public SincronizacaoProgressoGeralView(SincronizacaoProgressoGeralViewModel viewModel, View root)
        {
            _viewModel = viewModel;
            _status = root.FindViewById<TextView>(Resource.Id.tv_sincronizacao_geral_status);
            _tempo = root.FindViewById<TextView>(Resource.Id.tv_sincronizacao_geral_tempo);
            _progresso = root.FindViewById<ProgressBar>(Resource.Id.pb_sincronizacao_geral);

            // The elapsed time is not set here, so _tempo keeps its layout text until the timer's
            // first TempoAtualizado event.
            AoStatusAtualizado(_viewModel.Status);
            AoProgressoAtualizado(_viewModel.Progresso);

            _viewModel.StatusAtualizado += AoStatusAtualizado;
            _viewModel.Timer.TempoAtualizado += AoAtualizarTempo;
            _viewModel.ProgressoAtualizado += AoProgressoAtualizado;
        }

        public void NotificarEmAndamento()
        {
            AtribuirCor(Resource.Color.amarelo);
        }
        
        public void NotificarSucesso()
        {
            AtribuirCor(Resource.Color.verde);
        }

        public void NotificarErro()
        {
            AtribuirCor(Resource.Color.vermelho);
        }

        public void NotificarOnDestroy()
        {
            _viewModel.StatusAtualizado -= AoStatusAtualizado;
            _viewModel.Timer.TempoAtualizado -= AoAtualizarTempo;
            _viewModel.ProgressoAtualizado -= AoProgressoAtualizado;

            // Once disposed, a CompositeDisposable disposes anything added to it later
            // immediately.
            _assinaturas.Dispose();
        }

        private void AtribuirCor(int resourceId)
        {
            // One ColorStateList is applied to the bar's tint and to both text colors, so all
            // three change together.
            var colorStateList = ContextCompat.GetColorStateList(Context, resourceId);
            _progresso.ProgressTintList = colorStateList;
            _status.SetTextColor(colorStateList);
            _tempo.SetTextColor(colorStateList);
        }

        private void AtribuirProgressoComAnimacao(int progress)
        {
            // This name must match ProgressBar's Progress property, whose setter ObjectAnimator
            // calls by reflection on every frame.
            const string propriedadeProgress = "Progress";
            const int duracao = 500;

            // With a single target value, the animator starts from the bar's current progress.
            // Example: going from 20 to 60, the bar passes through the values in between over 500
            // ms.
            var animacaoProgress = ObjectAnimator.OfInt(_progresso, propriedadeProgress, progress);
            animacaoProgress.SetDuration(duracao);
            // The bar moves quickly at first and slows as it nears the target.
            animacaoProgress.SetInterpolator(new LinearOutSlowInInterpolator());
            animacaoProgress.Start();
        }

        private void AoStatusAtualizado(string status)
        {
            _status.Text = status;
        }
        
        private void AoAtualizarTempo(object sender, EventArgs e)
        {
            // The event carries plain EventArgs, so the text is read from
            // TimerViewModel.TempoFormatado.
            _tempo.Text = TimerViewModel.TempoFormatado;
        }

        private void AoProgressoAtualizado(int progresso)
        {
            Progresso = progresso;
        }
    }
}
