using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Views;
using Android.Widget;
using Core.Agenda;
using ReactiveUI;

namespace App.Droid.Agenda
{
    public sealed partial class FiltroAgendaView
    {
        /// <summary>
        /// One radio button per period option of the view model (Este mês, Último mês,
        /// Personalizado), checked from the view model's selection. Checking another one runs
        /// SelecionarPeriodoCommand, which selects the period and fills its dates.
        /// </summary>
        private IDisposable BindPeriodo()
        {
            // Radio button view id -> period id.
            var periodos = new Dictionary<int, int>();
            Periodo.RemoveAllViews();
            foreach (var item in ViewModel!.Periodo.Itens)
            {
                var botao = new RadioButton(Context) { Text = item.Texto, Id = View.GenerateViewId() };
                Periodo.AddView(botao);
                periodos[botao.Id] = item.Id;
            }

            void MarcarPeriodo(int periodoId)
            {
                var botaoId = periodos.Where(p => p.Value == periodoId).Select(p => p.Key).FirstOrDefault(View.NoId);
                if (botaoId != View.NoId)
                    Periodo.Check(botaoId);
            }

            void AoMarcarBotao(object sender, RadioGroup.CheckedChangeEventArgs e)
            {
                if (!periodos.TryGetValue(e.CheckedId, out var periodoId))
                    return;
                // A check that only mirrors the view model's selection does not run the command, so
                // the dates loaded with the filter are kept.
                if (periodoId == ViewModel!.Periodo.Selecionado.Id)
                    return;
                ViewModel.SelecionarPeriodoCommand.Execute((PeriodoDoFiltroDaAgenda)periodoId).Subscribe();
            }

            MarcarPeriodo(ViewModel.Periodo.Selecionado.Id);
            Periodo.CheckedChange += AoMarcarBotao;

            return new CompositeDisposable
            {
                ViewModel.Periodo.ItemSelecionadoObservable
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(e => MarcarPeriodo(e.ItemId)),
                Disposable.Create(() => Periodo.CheckedChange -= AoMarcarBotao),
            };
        }
    }
}
