/*
 * Server reply to sign-up validation: a success flag, a list of form error messages per field, and
 * whether the email already exists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Core.Administrativo.CriarConta
{
	public class RetornoValidarCadastroDeConta
	{
		[JsonProperty("sucesso")]
		public bool Sucesso { get; set; }

		[JsonProperty("erros_form_colaborador")]
		public Dictionary<string, List<string>> ErrosFormColaborador { get; set; }
		[JsonProperty("email_existente")]
		public bool EmailExistente { get; set; }
	}
}
