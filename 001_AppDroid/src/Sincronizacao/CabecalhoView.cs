/*
 * Keeps a header's title and description text views in step with a CabecalhoViewModel. The
 * constructor finds both views under root and then calls InicializarEventos. That method pushes
 * the current title, description and description visibility, then subscribes to the three change
 * events. NotificarOnDestroy removes those handlers so the view model stops holding this object
 * once the screen goes away.
 */
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao.UI;
using System.Reactive.Disposables;

namespace App.Droid.Sincronizacao
{
    public class CabecalhoView
    {
        private readonly CabecalhoViewModel _viewModel;
        private readonly TextView _titulo;
        private readonly TextView _descricao;

        private readonly CompositeDisposable _assinaturas = new CompositeDisposable();

        public CabecalhoView(CabecalhoViewModel viewModel, View root)
        {
            _viewModel = viewModel;
            _titulo = root.FindViewById<TextView>(Resource.Id.tv_sincronizacao_titulo);
            _descricao = root.FindViewById<TextView>(Resource.Id.tv_sincronizacao_descricao);

            InicializarEventos();
        }

        
        /// <summary>
        /// The current values are applied before subscribing, so the header is correct even if the
        /// view model changed before this object existed. Each call adds the handlers again, so it
        /// runs once, from the constructor.
        /// </summary>
        public void InicializarEventos()
        {
            AoAtualizarTitulo(_viewModel.Titulo);
            AoAtualizarDescricao(_viewModel.Descricao);
            AoAtualizarVisibilidadeDaDescricao(_viewModel.DescricaoVisibilidade);
            
            _viewModel.TituloAtualizado += AoAtualizarTitulo;
            _viewModel.DescricaoAtualizada += AoAtualizarDescricao;
            _viewModel.DescricaoVisibilidadeAtualizada += AoAtualizarVisibilidadeDaDescricao;
        }


        
        /// <summary>
        /// Detaches exactly the three handlers added in InicializarEventos.
        /// </summary>
        public void NotificarOnDestroy()
        {
            _viewModel.TituloAtualizado -= AoAtualizarTitulo;
            _viewModel.DescricaoAtualizada -= AoAtualizarDescricao;
            _viewModel.DescricaoVisibilidadeAtualizada -= AoAtualizarVisibilidadeDaDescricao;
        }

        private void AoAtualizarTitulo(string titulo)
        {
            _titulo.Text = titulo;
        }
        
        private void AoAtualizarDescricao(string descricao)
        {
            _descricao.Text = descricao;
        }

        private void AoAtualizarVisibilidadeDaDescricao(bool visibilidade)
        {
            // Gone rather than Invisible, so a hidden description takes no layout space.
            _descricao.Visibility = visibilidade ? ViewStates.Visible : ViewStates.Gone;
        }

    }
}
