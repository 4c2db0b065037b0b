/*
 * Keeps the title and description shown at the top of the sync screen, and raises an event
 * whenever either changes, plus one for description visibility. The owning view model calls the
 * Notificar methods as a sync starts, fails or succeeds. Each of them picks fixed texts, or a
 * message from the result or exception, and assigns it through the properties, so listeners see
 * every step, including intermediate ones.
 */
using System;

namespace Core.Sincronizacao.UI
{
    public class CabecalhoViewModel
    {
        public const string TituloPadrao = "Sincronização de dados";
        public const string TituloErroDeConexao = "Erro de Conexão";
        public const string TituloErroDeSincronizacao = "Falha na Sincronização";

        public const string DescricaoDaSincronizacaoCompleta =
            "Estamos preparando o aplicativo para sua utilização. Por favor, aguarde um instante.";

        public const string DescricaoDaSincronizacaoResumida = "";
        public const string DescricaoDeErroDeConexao = "Verifique sua conexão de Internet e tente novamente.";
        public const string DescricaoDaSincronizacaoFinalizadaComSucesso = "";

        public const string DescricaoNaoFoiPossivelBuscarOsDados =
            "Não foi possível buscar os dados. Verifique a sua conexão com à internet e tente novamente.";

        /// <summary>
        /// Decides whether the shorter or the full description is used, and is read on each start,
        /// not only at construction.
        /// </summary>
        private readonly ModoDeVisualizacaoViewModel _visualizacao;
        private string _titulo = TituloPadrao;
        private string _descricao = DescricaoDaSincronizacaoCompleta;
        private bool _descricaoVisibilidade = true;

        public CabecalhoViewModel(ModoDeVisualizacaoViewModel visualizacao)
        {
            _visualizacao = visualizacao;
            // This handler is registered before any outside handler. Every description assignment
            // therefore first recomputes visibility, visible only when the text is not null, empty
            // or whitespace, and raises that event before outside description listeners run.
            DescricaoAtualizada += (descricao) => { DescricaoVisibilidade = !string.IsNullOrWhiteSpace(descricao); };
        }

        public event Action<string> TituloAtualizado;
        public event Action<string> DescricaoAtualizada;
        public event Action<bool> DescricaoVisibilidadeAtualizada;

        /// <summary>
        /// The setters here raise their events on every assignment, even when the value has not
        /// changed.
        /// </summary>
        public string Titulo
        {
            get => _titulo;
            set
            {
                _titulo = value;
                TituloAtualizado?.Invoke(_titulo);
            }
        }

        public string Descricao
        {
            get => _descricao;
            set
            {
                _descricao = value;
                DescricaoAtualizada?.Invoke(_descricao);
            }
        }

        public bool DescricaoVisibilidade
        {
            get => _descricaoVisibilidade;
            set
            {
                _descricaoVisibilidade = value;
                DescricaoVisibilidadeAtualizada?.Invoke(_descricaoVisibilidade);
            }
        }

        public void NotificarSincronizacaoIniciada()
        {
            ConfigurarTituloEDescricao(TituloPadrao, _visualizacao.EhResumido
                ? DescricaoDaSincronizacaoResumida
                : DescricaoDaSincronizacaoCompleta);
        }

        /// <summary>
        /// Always sets the generic error title and text first. A connection error then replaces
        /// both, while any other status keeps the generic title and shows the result's own message,
        /// so listeners get two updates in a row.
        /// </summary>
        public void NotificarSincronizacaoFinalizadaComErro(ResultadoSincronizacao resultado)
        {
            NotificarSincronizacaoFinalizadaComErro();
            if (resultado.Status == StatusSincronizacao.ErroConexao)
            {
                NotificarSincronizacaoFinalizadaComErroDeConexao();
                return;
            }
            
            Descricao = resultado.Mensagem;
        }

        /// <summary>
        /// Shows the exception message under the generic error title.
        /// </summary>
        public void NotificarSincronizacaoFinalizadaComErro(Exception e)
        {
            NotificarSincronizacaoFinalizadaComErro();
            Descricao = e.Message;
        }

        private void NotificarSincronizacaoFinalizadaComErroDeConexao()
        {
            ConfigurarTituloEDescricao(TituloErroDeConexao, DescricaoDeErroDeConexao);
        }
        
        public void NotificarSincronizacaoFinalizadaComErro()
        {
            ConfigurarTituloEDescricao(TituloErroDeSincronizacao, DescricaoNaoFoiPossivelBuscarOsDados);
        }

        /// <summary>
        /// The title is assigned before the description, so title listeners fire first.
        /// </summary>
        private void ConfigurarTituloEDescricao(string titulo, string descricao)
        {
            Titulo = titulo;
            Descricao = descricao;
        }

        /// <summary>
        /// Leaves the title unchanged and only replaces the description, which also recomputes its
        /// visibility.
        /// </summary>
        public void NotificarSincronizacaoFinalizadaComSucesso()
        {
            Descricao = DescricaoDaSincronizacaoFinalizadaComSucesso;
        }
    }
}
