/*
 * Describes how the sync screen is shown: summarised, complete, or complete while also logging in
 * a multi-account collaborator. Instances come only from the static members, and each access to
 * Resumido or Completo builds a new object. ModoLogarESincronizar can therefore change the one it
 * gets without affecting others.
 */
using Core.Colaboradores;

namespace Core.Sincronizacao.UI
{
    public class ModoDeVisualizacaoViewModel
    {
        public static ModoDeVisualizacaoViewModel Resumido
        {
            get { return new ModoDeVisualizacaoViewModel(true); }
        }

        public static ModoDeVisualizacaoViewModel Completo
        {
            get { return new ModoDeVisualizacaoViewModel(false); }
        }

        private ModoDeVisualizacaoViewModel(bool ehResumido)
        {
            EhResumido = ehResumido;
            Enum = ehResumido ? ModoDeVisualizacaoEnum.Resumido : ModoDeVisualizacaoEnum.Completo;
        }

        public ModoDeVisualizacaoEnum Enum { get; private set; }
        public bool EhResumido { get; }
        public bool EhCompleto => !EhResumido;
        public bool LogarESincronizar { get; private set; }
        public ColaboradorMulticonta ColaboradorMulticonta { get; private set; }

        /// <summary>
        /// Starts from a complete mode, so EhResumido stays false.
        /// </summary>
        public static ModoDeVisualizacaoViewModel ModoLogarESincronizar(ColaboradorMulticonta colaborador)
        {
            var modoDeVisualizacao = Completo;
            modoDeVisualizacao.Enum = ModoDeVisualizacaoEnum.LogarESincronizar;
            modoDeVisualizacao.LogarESincronizar = true;
            modoDeVisualizacao.ColaboradorMulticonta = colaborador;
            return modoDeVisualizacao;
        }

        /// <summary>
        /// LogarESincronizar maps to a plain complete mode, so the login flag and collaborator are
        /// not carried over; unknown values fall back to summarised.
        /// </summary>
        public static ModoDeVisualizacaoViewModel MakeFromEnum(ModoDeVisualizacaoEnum modoDeVisualizacaoEnum)
        {
            switch (modoDeVisualizacaoEnum)
            {
                case ModoDeVisualizacaoEnum.Resumido: return Resumido;
                case ModoDeVisualizacaoEnum.Completo: return Completo;
                case ModoDeVisualizacaoEnum.LogarESincronizar: return Completo;
                default: return Resumido;
            }
        }
    }
}
