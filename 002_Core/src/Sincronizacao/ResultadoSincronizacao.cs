using Newtonsoft.Json;

namespace Core.Sincronizacao
{
    /// <summary>
    /// Base result type: a status plus an optional message. Subclasses add fields for specific
    /// cases.
    /// </summary>
    public class ResultadoSincronizacao
    {
        
        /// <summary>
        /// Indica se sucesso ou fracasso da operação.
        /// </summary>
        public StatusSincronizacao Status { get; set; }

        /// <summary>
        /// Envia uma mensagem customizada sobre a operação em geral.
        /// </summary>
        public string Mensagem { get; set; }

        public ResultadoSincronizacao() { }

        public ResultadoSincronizacao(StatusSincronizacao status, string mensagem)
        {
            this.Status = status;
            this.Mensagem = mensagem;
        }
    }
}
