/*
 * Account sign-up data serialized with Newtonsoft.Json under snake_case keys; the profile, segment
 * and user-count fields are nullable, so they can be left unset.
 */
using Newtonsoft.Json;

namespace Core.Administrativo.CriarConta
{
	public struct DadosCadastro
	{
		[JsonProperty("nome")]
		public string Nome;
		[JsonProperty("email")]
		public string Email;
		[JsonProperty("senha")]
		public string Senha;
		[JsonProperty("perfil")]
		public int? Perfil;
		[JsonProperty("segmento")]
		public int? Segmento;
		[JsonProperty("quantidade_usuarios")]
		public int? QuantidadeUsuarios;
		[JsonProperty("nome_empresa")]
		public string NomeEmpresa;
		[JsonProperty("telefone")]
		public string Telefone;
	}
}
