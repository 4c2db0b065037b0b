/*
 * Shows per-entity sync status for the Pedido, Cliente and Produto groups, and controls the
 * visibility of the layout group that holds them. Each entity gets a ProgressoSucessoErroView
 * wrapping its ViewFlipper. The view model's start, success and error events carry an
 * EntidadeEventArgs, and ObterEntidadeStatusView maps its Grupo to the matching status view.
 * NotificarOnDestroy removes the same four handlers that InicializarEventos adds.
 */
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using App.Droid.Views;
using Core.Sincronizacao;
using Core.Sincronizacao.UI;

namespace App.Droid.Sincronizacao
{
    public class EntidadesView
    {
        private readonly EntidadesViewModel _viewModel;
        private Group _grupoEntidades;

        public ProgressoSucessoErroView PedidoStatus { get; }
        public ProgressoSucessoErroView ClientesStatus { get; }
        public ProgressoSucessoErroView ProdutosStatus { get; }

        public EntidadesView(EntidadesViewModel viewModel, View root)
        {
            _viewModel = viewModel;
            _grupoEntidades = root.FindViewById<Group>(Resource.Id.struct_sincronizacao_grupo_entidades);

            // The status views must exist before InicializarEventos runs, because every entity
            // handler reads these properties.
            PedidoStatus = new ProgressoSucessoErroView(root.FindViewById<ViewFlipper>(Resource.Id.struct_sincronizacao_pedidos));
            ClientesStatus = new ProgressoSucessoErroView(root.FindViewById<ViewFlipper>(Resource.Id.struct_sincronizacao_clientes));
            ProdutosStatus = new ProgressoSucessoErroView(root.FindViewById<ViewFlipper>(Resource.Id.struct_sincronizacao_produtos));

            
            InicializarEventos();
        }
        
        public void NotificarOnDestroy()
        {
            _viewModel.AoIniciarSincronizacaoDaEntidade -= ViewModelOnAoIniciarSincronizacaoDaEntidade;
            _viewModel.AoFinalizarSincronizacaoComSucessoDaEntidade -= ViewModelOnAoFinalizarSincronizacaoComSucessoDaEntidade;
            _viewModel.AoFinalizarSincronizacaoComErroDaEntidade -= ViewModelOnAoFinalizarSincronizacaoComErroDaEntidade;
            _viewModel.VisivelAtualizado -= AoVisivelAtualizado;
        }

        /// <summary>
        /// Only visibility is applied from a current value. The entity events carry no stored
        /// state, so nothing is replayed for them and the flippers start from their layout state.
        /// </summary>
        private void InicializarEventos()
        {
            AoVisivelAtualizado(_viewModel.Visivel);
            _viewModel.AoIniciarSincronizacaoDaEntidade += ViewModelOnAoIniciarSincronizacaoDaEntidade;
            _viewModel.AoFinalizarSincronizacaoComSucessoDaEntidade += ViewModelOnAoFinalizarSincronizacaoComSucessoDaEntidade;
            _viewModel.AoFinalizarSincronizacaoComErroDaEntidade += ViewModelOnAoFinalizarSincronizacaoComErroDaEntidade;
            _viewModel.VisivelAtualizado += AoVisivelAtualizado;
        }

        /// <summary>
        /// The null-conditional call turns an event for a group outside the three handled ones into
        /// a no-op instead of a NullReferenceException.
        /// </summary>
        private void ViewModelOnAoIniciarSincronizacaoDaEntidade(object sender, EntidadeEventArgs e)
        {
            ObterEntidadeStatusView(e.Grupo)?.NotificarProgresso();
        }

        private void ViewModelOnAoFinalizarSincronizacaoComSucessoDaEntidade(object sender, EntidadeEventArgs e)
        {
            ObterEntidadeStatusView(e.Grupo)?.NotificarSucesso();
        }

        private void ViewModelOnAoFinalizarSincronizacaoComErroDaEntidade(object sender, EntidadeEventArgs e)
        {
            ObterEntidadeStatusView(e.Grupo)?.NotificarErro();
        }

        private void AoVisivelAtualizado(bool visivel)
        {
            // Gone removes the whole entity block from layout, not just its drawing.
            _grupoEntidades.Visibility = visivel ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Example: an event whose Grupo is Cliente updates ClientesStatus. Any other enum value
        /// falls to default and returns null, which the three callers skip through their
        /// null-conditional calls.
        /// </summary>
        private ProgressoSucessoErroView ObterEntidadeStatusView(ModelSincronizacaoGrupo entidade)
        {
            switch (entidade)
            {
                case ModelSincronizacaoGrupo.Pedido:
                    return PedidoStatus;
                case ModelSincronizacaoGrupo.Cliente:
                    return ClientesStatus;
                case ModelSincronizacaoGrupo.Produto:
                    return ProdutosStatus;
                default:
                    return null;
            }
        }
    }
}
