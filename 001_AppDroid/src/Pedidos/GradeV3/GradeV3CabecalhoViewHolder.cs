/*
 * Header row of a grade editing list. It shows the variation name and a fixed prompt, and its
 * select-all button asks the view model to select products. A mode flag, set by the two Configurar
 * methods, is read when the button is clicked, so the mode in force at click time decides whether
 * only added products or all products are passed.
 */
namespace App.Droid.Pedidos.GradeV3
{
    using System;
    using Android.Views;
    using Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using Core.Infraestrutura;
    using Core.Pedidos.ViewModels;

    public class GradeV3CabecalhoViewHolder : RecyclerView.ViewHolder
    {
        private readonly IEdicaoGradeViewModel _edicaoGradeViewModel;
        private readonly Button _botaoSelecionarTodos;
        private readonly TextView _nomeVariacao;
        private readonly TextView _tvCabecalhoEditar;
        /// <summary>
        /// Passed to the view model when the button is clicked. It is false until one of the
        /// Configurar methods sets it.
        /// </summary>
        private bool _exibirApenasOsAdicionados;

        public GradeV3CabecalhoViewHolder(View itemView, IEdicaoGradeViewModel edicaoGradeViewModel) : base(itemView)
        {
            _edicaoGradeViewModel = edicaoGradeViewModel;
            _nomeVariacao = itemView.FindViewById<TextView>(Resource.Id.nomeVariacao);
            _botaoSelecionarTodos = itemView.FindViewById<Button>(Resource.Id.botao_selecionar_tudo);
            _tvCabecalhoEditar = itemView.FindViewById<TextView>(Resource.Id.tv_cabecalho_editar);
        }

        public void AtualizarDados(string nomeVariacao)
        {
            _tvCabecalhoEditar.Text = "Selecione uma opção para editar";
            // Removing the handler before adding it keeps exactly one subscription when a recycled
            // holder is bound again.
            _botaoSelecionarTodos.Click -= SelecionarTodosOsProdutos;
            _botaoSelecionarTodos.Click += SelecionarTodosOsProdutos;
            _nomeVariacao.Text = nomeVariacao;
        }

        private void SelecionarTodosOsProdutos(object sender, EventArgs e)
        {
            _edicaoGradeViewModel.SelecionarTodosOsProdutos(_exibirApenasOsAdicionados).TentarExecutar();
        }

        public void ConfigurarParaExibirApenasOsProdutosAdicionados()
        {
            _exibirApenasOsAdicionados = true;
        }

        public void ConfigurarParaExibirTodosOsProdutos()
        {
            _exibirApenasOsAdicionados = false;
        }
    }
}
