/*
 * Tracks sync progress per model group and turns per-model downloader events into per-group start,
 * success and error events, plus a visibility flag for the details list. A downloader is observed
 * through its four events. Prepare events count how many models each group has pending, and finish
 * events count down until the group is done. The owning view model also calls the Notificar
 * methods directly, which mark all groups started at the beginning of a run or report errors for a
 * whole failed run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Sincronizacao.UI
{
    public class EntidadeEventArgs : EventArgs
    {
        public EntidadeEventArgs(ModelSincronizacaoGrupo grupo)
        {
            Grupo = grupo;
        }

        public ModelSincronizacaoGrupo Grupo { get; }
    }

    public class EntidadesViewModel
    {
        /// <summary>
        /// Per-group counters. Pendentes is the number of models prepared but not yet finished,
        /// Iniciado stops the start event from repeating, and HouveErro remembers any failed model
        /// until the group completes.
        /// </summary>
        private class ProgressoDaEntidade
        {
            public ProgressoDaEntidade(ModelSincronizacaoGrupo entidade)
            {
                Entidade = entidade;
            }

            public ModelSincronizacaoGrupo Entidade { get; }
            public int Pendentes { get; set; }
            public bool Iniciado { get; set; }
            public bool HouveErro { get; set; }
        }

        private readonly Dictionary<ModelSincronizacaoGrupo, ProgressoDaEntidade> _progressoDasEntidades = new Dictionary<ModelSincronizacaoGrupo, ProgressoDaEntidade>();

        /// <summary>
        /// True while a batch of prepare events is arriving. The first prepare event after this
        /// flag was cleared wipes the previous run's counts.
        /// </summary>
        private bool _preparacaoEmAndamento;

        public event EventHandler<EntidadeEventArgs> AoIniciarSincronizacaoDaEntidade;
        public event EventHandler<EntidadeEventArgs> AoFinalizarSincronizacaoComSucessoDaEntidade;
        public event EventHandler<EntidadeEventArgs> AoFinalizarSincronizacaoComErroDaEntidade;
        public event Action<bool> VisivelAtualizado;

        private bool _visivel;

        public bool Visivel
        {
            get => _visivel;
            set
            {
                _visivel = value;
                VisivelAtualizado?.Invoke(_visivel);
            }
        }
        
        /// <summary>
        /// Each call adds handlers to the given downloader. The sync view model calls this once for
        /// every new downloader it creates.
        /// </summary>
        public void ObservarSincronizador(NovoSincronizadorDownload sincronizador)
        {
            sincronizador.AoPrepararSincronizacao += ExecutarPrepararSincronizacao;
            sincronizador.AoIniciarSincronizacao += ExecutarIniciarSincronizacao;
            sincronizador.AoFinalizarSincronizacaoComSucesso += ExecutarFinalizarSincronizacaoComSucesso;
            sincronizador.AoFinalizarSincronizacaoComErro += ExecutarFinalizarSincronizacaoComErro;
        }

        private void InvocarAoIniciarSincronizacaoDaEntidade(ModelSincronizacaoGrupo entidade)
        {
            AoIniciarSincronizacaoDaEntidade?.Invoke(this, new EntidadeEventArgs(entidade));
        }

        private void InvocarAoFinalizarSincronizacaoComSucessoDaEntidade(ModelSincronizacaoGrupo entidade)
        {
            AoFinalizarSincronizacaoComSucessoDaEntidade?.Invoke(this, new EntidadeEventArgs(entidade));
        }

        private void InvocarAoFinalizarSincronizacaoComErroDaEntidade(ModelSincronizacaoGrupo entidade)
        {
            AoFinalizarSincronizacaoComErroDaEntidade?.Invoke(this, new EntidadeEventArgs(entidade));
        }

        /// <summary>
        /// For example, three prepare events for one group leave its Pendentes at 3. Groups are
        /// added only here, so start and finish events for groups never prepared are ignored.
        /// </summary>
        public void ExecutarPrepararSincronizacao(object sender, ModelSincronizacaoEventArgs e)
        {
            var modelGrupo = e.Model.Grupo;

            if (!_preparacaoEmAndamento)
            {
                _progressoDasEntidades.Clear();
                _preparacaoEmAndamento = true;
            }

            if (GrupoNaoEstaContidoNasEntidadesGerenciadas(e.Model))
            {
                _progressoDasEntidades[modelGrupo] = new ProgressoDaEntidade(modelGrupo);
            }

            _progressoDasEntidades[modelGrupo].Pendentes++;
        }

        /// <summary>
        /// Ends the prepare batch, so the next prepare event starts a fresh tally. Start is raised
        /// once per group, however many of its models start.
        /// </summary>
        public void ExecutarIniciarSincronizacao(object sender, ModelSincronizacaoEventArgs e)
        {
            _preparacaoEmAndamento = false;
            var modelGrupo = e.Model.Grupo;

            if (GrupoNaoEstaContidoNasEntidadesGerenciadas(e.Model)) return;

            if (_progressoDasEntidades[modelGrupo].Iniciado) return;

            InvocarAoIniciarSincronizacaoDaEntidade(modelGrupo);
            _progressoDasEntidades[modelGrupo].Iniciado = true;
        }

        public void ExecutarFinalizarSincronizacaoComSucesso(object sender, ModelSincronizacaoEventArgs e)
        {
            if (GrupoNaoEstaContidoNasEntidadesGerenciadas(e.Model)) return;

            var entidade = _progressoDasEntidades[e.Model.Grupo];
            NotificarModelFinalizado(entidade);
        }

        public void ExecutarFinalizarSincronizacaoComErro(object sender, ModelSincronizacaoEventArgs e)
        {
            if (GrupoNaoEstaContidoNasEntidadesGerenciadas(e.Model)) return;

            var entidade = _progressoDasEntidades[e.Model.Grupo];
            entidade.HouveErro = true;
            NotificarModelFinalizado(entidade);
        }

        /// <summary>
        /// For example, a group with Pendentes 3 whose second model fails goes 3, 2, 1, 0. Only at
        /// 0 is one event raised, and it is the error event because HouveErro stays set.
        /// </summary>
        private void NotificarModelFinalizado(ProgressoDaEntidade entidade)
        {
            entidade.Pendentes--;

            if (entidade.Pendentes > 0) return;

            if (entidade.HouveErro)
            {
                InvocarAoFinalizarSincronizacaoComErroDaEntidade(entidade.Entidade);
                return;
            }

            InvocarAoFinalizarSincronizacaoComSucessoDaEntidade(entidade.Entidade);
        }

        /// <summary>
        /// Raises start for every value of the group enum before any prepare event of the run
        /// arrives. Clearing the flag makes the next prepare event reset the counts.
        /// </summary>
        public void NotificarSincronizacaoIniciada()
        {
            _preparacaoEmAndamento = false;
            var grupos = ((ModelSincronizacaoGrupo[]) Enum.GetValues(typeof(ModelSincronizacaoGrupo))).ToList();
            grupos.ForEach(InvocarAoIniciarSincronizacaoDaEntidade);
        }

        /// <summary>
        /// A connection error fails every group in the enum. Any other status fails only the groups
        /// still holding pending models, so groups that already finished keep their last event.
        /// </summary>
        public void NotificarSincronizacaoFinalizadaComErro(ResultadoSincronizacao resultado)
        {
            if (resultado.Status == StatusSincronizacao.ErroConexao)
            {
                var grupos = ((ModelSincronizacaoGrupo[]) Enum.GetValues(typeof(ModelSincronizacaoGrupo))).ToList();
                grupos.ForEach(InvocarAoFinalizarSincronizacaoComErroDaEntidade);
            } else {
                var grupos = ObterGruposEmExecucao();
                grupos.ForEach(InvocarAoFinalizarSincronizacaoComErroDaEntidade);
            }

            _preparacaoEmAndamento = false;
        }

        private List<ModelSincronizacaoGrupo> ObterGruposEmExecucao()
        {
            return _progressoDasEntidades
                .Select(kvp => kvp.Value)
                .Where(progressoDaEntidade => progressoDaEntidade.Pendentes > 0)
                .Select(progressoDaEntidade => progressoDaEntidade.Entidade)
                .ToList();
        }

        private bool GrupoNaoEstaContidoNasEntidadesGerenciadas(ModelSincronizacao model)
        {
            return !_progressoDasEntidades.ContainsKey(model.Grupo);
        }

        public void AtribuirVisibilidade(bool visivel)
        {
            Visivel = visivel;
        }
    }
}
