/*
 * Reply to a B2B password creation. Status is derived only from Sucesso, so a false reply reads as
 * a connection error. Both strings start empty, so they are not null when the JSON leaves them
 * out.
 */
using Newtonsoft.Json;

namespace Core.Clientes.B2B
{
    public class CriarSenhaAcessoB2B
    {
        [JsonProperty("sucesso")]
        public bool Sucesso { get; set; }


        [JsonProperty("senha")]
        public string Senha { get; set; }


        [JsonProperty("dominio_b2b")]
        public string DominioB2B { get; set; }


        public StatusAcessoB2B Status
        {
            get
            {
                if (Sucesso == false) return StatusAcessoB2B.ErroConexao;
                return StatusAcessoB2B.Sucesso;
            }
        }

        public CriarSenhaAcessoB2B()
        {
            this.Senha = string.Empty;
            this.DominioB2B = string.Empty;
        }
    }
}
