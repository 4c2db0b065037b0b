/*
 * Account-registration result that adds empresa_id and colaborador_id, read from JSON, to the
 * validation errors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Core.Sincronizacao
{
    public class ResultadoCadastroConta: ResultadoValidacaoCadastroConta
    {
        [JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        [JsonProperty("colaborador_id")]
        public int ColaboradorId { get; set; }

        /// <summary>
        /// Starts Erros as an empty dictionary; the other constructors chain down to this one.
        /// </summary>
        public ResultadoCadastroConta() : base()
        {
            Erros = new Dictionary<string, string>();
        }

        public ResultadoCadastroConta(StatusSincronizacao status, string mensagem) : this()
        {
            this.Status = status;
            this.Mensagem = mensagem;
        }

        /// <summary>
        /// Replaces the empty dictionary with the one given, which may be null.
        /// </summary>
        public ResultadoCadastroConta(StatusSincronizacao status, string mensagem, Dictionary<string, string> erros) : this(status, mensagem)
        {
            this.Erros = erros;
        }
    }
}
