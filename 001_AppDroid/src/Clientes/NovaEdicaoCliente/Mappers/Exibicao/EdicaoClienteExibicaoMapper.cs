/*
 * Turns a ModeloEdicaoCliente into the flat, ordered list of items that describes the client edit
 * form. The public extension method calls one private builder per section and appends each
 * builder's new list in a fixed sequence: person type and document, names, state registration,
 * selectors, contact, main address, additional information and footer. Every builder reads only
 * the model's FormState and its flags that decide which fields are required, and keeps no state
 * between calls. Selector items carry the assembly-qualified name of a selector configuration
 * type, plus the current choice as a list of OptionModel that is empty when nothing is selected.
 */
using System.Collections.Generic;
using System.Linq;
using App.Droid.Clientes.NovaEdicaoCliente.Models;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using App.Droid.Utils.Componentes;
using Core.Clientes;
using Core.Clientes.NovaEdicaoCliente;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Clientes.Utils;
using Core.Infraestrutura.Extensions;
using Core.Infraestrutura.Utils;
using CampoTextoInputType = App.Droid.Utils.Componentes.CampoTexto.CampoTextoInputType;
using CoreFormatacao = Core.Infraestrutura.Utils.Formatacao;
using FragmentDeBusca = App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca;
using ItemSeletor = App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao.ItemSeletor;

namespace App.Droid.Clientes.NovaEdicaoCliente.Mappers.Exibicao
{
	public static class EdicaoClienteExibicaoMapper
	{
		/// <summary>
		/// Digit count of a CNPJ without punctuation; it limits the document field for legal
		/// entities and decides whether the auto-complete button is enabled.
		/// </summary>
		private const int TamanhoCNPJ = 14;
		/// <summary>
		/// Digit count of a CPF without punctuation, used as the document field length whenever the
		/// model is not a legal entity.
		/// </summary>
		private const int TamanhoCPF = 11;
		/// <summary>
		/// Shared maximum length for corporate name, trade name, street and address number.
		/// </summary>
		private const int TamanhoMaximoNumeroDeAcordoComAPI = 100;

		/// <summary>
		/// The order of the AddRange calls below is the order of items in the returned list. Moving
		/// a call moves the whole section relative to the others.
		/// </summary>
		public static List<BaseItemEdicaoCliente> ToBaseItemEdicaoCliente(this ModeloEdicaoCliente modeloEdicaoCliente)
		{
			var baseItemEdicaoCliente = new List<BaseItemEdicaoCliente>();

			baseItemEdicaoCliente.AddRange(ObterInformacoesTipoPessoa(modeloEdicaoCliente));

			baseItemEdicaoCliente.AddRange(ObterRazaoSocialNomeFantasia(modeloEdicaoCliente));

			baseItemEdicaoCliente.AddRange(ObterInscricaoEstadualSuframa(modeloEdicaoCliente));

			baseItemEdicaoCliente.AddRange(ObterItensSeletores(modeloEdicaoCliente));

			baseItemEdicaoCliente.AddRange(ObterSecaoInformacoesContato(modeloEdicaoCliente));

			baseItemEdicaoCliente.AddRange(ObterSecaoEnderecoPrincipal(modeloEdicaoCliente));

			baseItemEdicaoCliente.AddRange(ObterSecaoInformacoesAdicionais(modeloEdicaoCliente));

			// Footer is appended last so the required-field note follows every section.
			baseItemEdicaoCliente.AddRange(ObterItensRodape());

			return baseItemEdicaoCliente;
		}

		/// <summary>
		/// Unlike the other selectors, the type selector always gets exactly one selected option
		/// built from the current TipoPessoa. BuscarIndice supplies the option id and the
		/// description supplies its display text. The document items are appended right after it,
		/// so both depend on the same TipoPessoa value.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterInformacoesTipoPessoa(ModeloEdicaoCliente modeloEdicaoCliente)
		{
			var itens = new List<BaseItemEdicaoCliente>
			{
				new ItemSeletor
				{
					Id = Resource.Id.component_tipo_pessoa,
					Label = "Tipo",
					Placeholder =
						modeloEdicaoCliente.FormState.TipoPessoa.ToDescriptionString(),
					MensagemErro = "Preenchimento obrigatório",
					Obrigatorio = true,
					IndiceAcao = IndiceAcaoEdicaoCliente.Seletor,
					IndiceAcaoLimpar = IndiceAcaoEdicaoCliente.Limpar,
					ClasseDeDado = typeof(Seletores.ConfiguracaoSeletorTipoPessoa).AssemblyQualifiedName,
					ItensSelecionados = new List<FragmentDeBusca.Modelo.OptionModel>
					{
						new FragmentDeBusca.Modelo.OptionModel(
							modeloEdicaoCliente.FormState.TipoPessoa.BuscarIndice(),
							modeloEdicaoCliente.FormState.TipoPessoa.ToDescriptionString(), true, false)
						{
							// Text is overwritten with the enum's ToString name, while the
							// constructor argument and the placeholder use the description string.
							Text = modeloEdicaoCliente.FormState.TipoPessoa.ToString()
						}
					}
				}
			};

			itens.AddRange(ObterCpfCnpj(modeloEdicaoCliente));

			return itens;
		}

		/// <summary>
		/// The document field adapts to EhPessoaJuridica. For a legal entity it allows 14
		/// characters and gets a text watcher that raises ActionDocumento. Otherwise it allows 11
		/// characters and has no watcher. Its label comes from CriarLabelDoNumeroDoDocumento for
		/// the current type. Whether it is required, and its error message, follow
		/// CpfCnpjDeveSerObrigatorio.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterCpfCnpj(ModeloEdicaoCliente modeloEdicaoCliente)
		{
			var itens =
				new List<BaseItemEdicaoCliente>
				{
					new ItemCampoNumerico
					{
						Id = Resource.Id.editText_cpfCnpj,
						Texto = modeloEdicaoCliente.FormState.Documento,
						MensagemErro =
							modeloEdicaoCliente.CpfCnpjDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
						Label =
							CoreFormatacao.CriarLabelDoNumeroDoDocumento(
								modeloEdicaoCliente.FormState.TipoPessoa),
						Obrigatorio = modeloEdicaoCliente.CpfCnpjDeveSerObrigatorio,
						IndiceAcaoWatcher = modeloEdicaoCliente.EhPessoaJuridica ? IndiceAcaoEdicaoCliente.ActionDocumento : (IndiceAcaoEdicaoCliente?)null,
						QtdCaracteres = modeloEdicaoCliente.EhPessoaJuridica ? TamanhoCNPJ : TamanhoCPF,
						QtdLinhas = 1
					}
				};

			if (modeloEdicaoCliente.EhPessoaJuridica)
			{
				// The button is added only for legal entities. It is enabled only when the raw
				// Documento string is exactly 14 characters long. For example, "12345678000199"
				// enables it. A 13-character value, a blank value, or the masked form
				// "12.345.678/0001-99" (18 characters) leaves it disabled.
				itens.Add(new ItemBotao
				{
					Id = Resource.Id.item_completar_dados,
					Texto = "Completar dados automaticamente",
					Habilitado = !string.IsNullOrWhiteSpace(modeloEdicaoCliente.FormState.Documento) && modeloEdicaoCliente.FormState.Documento.Length == TamanhoCNPJ,
					IndiceAcao = IndiceAcaoEdicaoCliente.Completar
				});
			}

			return itens;
		}

		/// <summary>
		/// State registration is always present, allows 30 characters, and is required according to
		/// InscricaoEstadualDeveSerObrigatorio. SUFRAMA is appended only for legal entities, is
		/// never required, allows 20 characters and shows a help text about IPI.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterInscricaoEstadualSuframa(ModeloEdicaoCliente modeloEdicaoCliente)
		{
			var itens = new List<BaseItemEdicaoCliente>
			{
				new ItemCampoTexto
				{
					Id = Resource.Id.editText_inscricaoEstadual,
					Texto =
						modeloEdicaoCliente.FormState.InscricaoEstadual,
					MensagemErro =
						modeloEdicaoCliente.InscricaoEstadualDeveSerObrigatorio
							? "Preenchimento obrigatório"
							: null,
					Label = "Inscrição Estadual",
					Obrigatorio = modeloEdicaoCliente.InscricaoEstadualDeveSerObrigatorio,
					InputType = CampoTextoInputType.Texto,
					QtdCaracteres = 30,
					QtdLinhas = 1
				}
			};

			if (modeloEdicaoCliente.EhPessoaJuridica)
			{
				itens.Add(new ItemCampoTexto
				{
					Id = Resource.Id.editText_suframa,
					Texto = modeloEdicaoCliente.FormState.Suframa,
					Label = "SUFRAMA",
					Obrigatorio = false,
					InputType = CampoTextoInputType.Texto,
					QtdCaracteres = 20,
					QtdLinhas = 1,
					TextoAjuda =
						"Clientes com o campo SUFRAMA preenchido terão o IPI zerado em seus pedidos."
				});
			}

			return itens;
		}

		/// <summary>
		/// The footer is a bare BaseItemEdicaoCliente that sets only Texto, with no Id or action.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterItensRodape() =>
			new List<BaseItemEdicaoCliente>
			{
				new BaseItemEdicaoCliente
				{
					Texto = "* Campos de preenchimento obrigatório"
				}
			};

		/// <summary>
		/// Builds the lookup selectors. Exceção Fiscal appears only when the beta ST configuration
		/// flag is on. Segmento and Rede are always added after it. For each selector, the
		/// placeholder shows the stored name when the matching Id has a value, and a prompt
		/// otherwise. The selected list holds one OptionModel pairing that Id with the name, or is
		/// empty when the Id is null. Only Segmento can be required, through
		/// SegmentoClienteDeveSerObrigatorio.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterItensSeletores(ModeloEdicaoCliente modeloEdicaoCliente)
		{
			var itens = new List<BaseItemEdicaoCliente>();

			if (modeloEdicaoCliente.TemAcessoAoRecursoBetaConfiguracaoSt)
			{
				itens.Add(new ItemSeletor
				{
					Id = Resource.Id.component_excecao_fiscal,
					Label = "Exceção Fiscal",
					Placeholder =
						modeloEdicaoCliente.FormState.ExcecaoFiscalId.HasValue
							? modeloEdicaoCliente.FormState.ExcecaoFiscal
							: "Selecione uma Exceção Fiscal",
					Obrigatorio = false,
					IndiceAcao = IndiceAcaoEdicaoCliente.Seletor,
					IndiceAcaoLimpar = IndiceAcaoEdicaoCliente.Limpar,
					ClasseDeDado = typeof(Seletores.ConfiguracaoSeletorExcecaoFiscal).AssemblyQualifiedName,
					ItensSelecionados = modeloEdicaoCliente.FormState.ExcecaoFiscalId is null
						? new List<FragmentDeBusca.Modelo.OptionModel>()
						: new List<FragmentDeBusca.Modelo.OptionModel>
						{
							new FragmentDeBusca.Modelo.OptionModel(
								modeloEdicaoCliente.FormState.ExcecaoFiscalId.Value,
								modeloEdicaoCliente.FormState.ExcecaoFiscal, true, false)
						}
				});
			}

			// Segmento and Rede are appended after the optional fiscal exception, so their
			// position shifts by one item depending on the beta flag.
			itens.AddRange(
				new List<BaseItemEdicaoCliente>
				{
					new ItemSeletor
					{
						Id = Resource.Id.component_segmento,
						Label = "Segmento",
						Placeholder =
							modeloEdicaoCliente.FormState.SegmentoId.HasValue
								? modeloEdicaoCliente.FormState.Segmento
								: "Selecione um Segmento",
						Obrigatorio = modeloEdicaoCliente.SegmentoClienteDeveSerObrigatorio,
						MensagemErro = modeloEdicaoCliente.SegmentoClienteDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
						IndiceAcao = IndiceAcaoEdicaoCliente.Seletor,
						IndiceAcaoLimpar = IndiceAcaoEdicaoCliente.Limpar,
						ClasseDeDado = typeof(Seletores.ConfiguracaoSeletorSegmento).AssemblyQualifiedName,
						ItensSelecionados = modeloEdicaoCliente.FormState.SegmentoId is null
							? new List<FragmentDeBusca.Modelo.OptionModel>()
							: new List<FragmentDeBusca.Modelo.OptionModel>
							{
								new FragmentDeBusca.Modelo.OptionModel(
									modeloEdicaoCliente.FormState.SegmentoId.Value,
									modeloEdicaoCliente.FormState.Segmento, true, false)
							}
					},
					new ItemSeletor
					{
						Id = Resource.Id.component_rede,
						Label = "Rede",
						Placeholder =
							modeloEdicaoCliente.FormState.RedeId.HasValue
								? modeloEdicaoCliente.FormState.Rede
								: "Selecione uma Rede",
						Obrigatorio = false,
						IndiceAcao = IndiceAcaoEdicaoCliente.Seletor,
						IndiceAcaoLimpar = IndiceAcaoEdicaoCliente.Limpar,
						ClasseDeDado = typeof(Seletores.ConfiguracaoSeletorRede).AssemblyQualifiedName,
						ItensSelecionados = modeloEdicaoCliente.FormState.RedeId is null
							? new List<FragmentDeBusca.Modelo.OptionModel>()
							: new List<FragmentDeBusca.Modelo.OptionModel>
							{
								new FragmentDeBusca.Modelo.OptionModel(
									modeloEdicaoCliente.FormState.RedeId.Value,
									modeloEdicaoCliente.FormState.Rede, true, false)
							}
					}
				}
			);

			return itens;
		}

		/// <summary>
		/// Corporate name is always required with a fixed error message. Trade name is required
		/// only when NomeFantasiaDeveSerObrigatorio is set, and otherwise has a null error message.
		/// Both labels come from FormatacaoDadosCliente and depend on TipoPessoa.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterRazaoSocialNomeFantasia(ModeloEdicaoCliente
			modeloEdicaoCliente) =>
			new List<BaseItemEdicaoCliente>
			{
				new ItemCampoTexto
				{
					Id = Resource.Id.editText_razaoSocial,
					Texto = modeloEdicaoCliente.FormState.RazaoSocial,
					Label = FormatacaoDadosCliente.ObterLabelRazaoSocial(modeloEdicaoCliente.FormState.TipoPessoa),
					Obrigatorio = true,
					InputType = CampoTextoInputType.Texto,
					QtdCaracteres = TamanhoMaximoNumeroDeAcordoComAPI,
					QtdLinhas = 1,
					MensagemErro = "Preenchimento obrigatório"
				},
				new ItemCampoTexto
				{
					Id = Resource.Id.editText_nomeFantasia,
					Texto = modeloEdicaoCliente.FormState.NomeFantasia,
					MensagemErro = modeloEdicaoCliente.NomeFantasiaDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
					Label = FormatacaoDadosCliente.ObterLabelNomeFantasia(modeloEdicaoCliente.FormState.TipoPessoa),
					Obrigatorio = modeloEdicaoCliente.NomeFantasiaDeveSerObrigatorio,
					InputType = CampoTextoInputType.Texto,
					QtdCaracteres = TamanhoMaximoNumeroDeAcordoComAPI,
					QtdLinhas = 1
				}
			};

		/// <summary>
		/// Starts with a header item holding only the section title. Address fields then follow,
		/// each with its own required flag from the model. The section ends with a link to
		/// additional addresses.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterSecaoEnderecoPrincipal(ModeloEdicaoCliente modeloEdicaoCliente)
		{
			var itens = new List<BaseItemEdicaoCliente>
			{
				new BaseItemEdicaoCliente
				{
					Texto = "Endereço principal"
				}
			};

			// CEP is limited to 8 characters, the digit count of a Brazilian postal code without
			// its hyphen.
			itens.Add(new ItemCampoNumerico
			{
				Id = Resource.Id.editText_cep,
				Texto = modeloEdicaoCliente.FormState.Cep,
				Obrigatorio = modeloEdicaoCliente.CepDeveSerObrigatorio,
				MensagemErro = modeloEdicaoCliente.CepDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
				Label = "CEP",
				QtdCaracteres = 8
			});

			itens.Add(new ItemCampoTexto
			{
				Id = Resource.Id.editText_logradouroEndereco,
				Texto = modeloEdicaoCliente.FormState.Rua,
				Obrigatorio = modeloEdicaoCliente.RuaDeveSerObrigatoria,
				MensagemErro = modeloEdicaoCliente.RuaDeveSerObrigatoria ? "Preenchimento obrigatório" : null,
				Label = "Endereço",
				InputType = CampoTextoInputType.Texto,
				QtdCaracteres = TamanhoMaximoNumeroDeAcordoComAPI
			});

			// The address number uses a numeric input with zero decimal places but still allows up
			// to 100 characters.
			itens.Add(new ItemCampoNumerico
			{
				Id = Resource.Id.editText_numeroEndereco,
				Texto = modeloEdicaoCliente.FormState.Numero,
				Obrigatorio = modeloEdicaoCliente.NumeroDeveSerObrigatorio,
				MensagemErro = modeloEdicaoCliente.NumeroDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
				Label = "Número",
				InputType = CampoTextoInputType.Numerico,
				CasasDecimais = 0,
				QtdCaracteres = TamanhoMaximoNumeroDeAcordoComAPI
			});

			itens.Add(new ItemCampoTexto
			{
				Id = Resource.Id.editText_complementoEndereco,
				Texto = modeloEdicaoCliente.FormState.Complemento,
				Obrigatorio = modeloEdicaoCliente.ComplementoDeveSerObrigatorio,
				MensagemErro = modeloEdicaoCliente.ComplementoDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
				Label = "Complemento",
				InputType = CampoTextoInputType.Texto,
				QtdCaracteres = 50
			});

			itens.Add(new ItemCampoTexto
			{
				Id = Resource.Id.editText_bairroEndereco,
				Texto = modeloEdicaoCliente.FormState.Bairro,
				Obrigatorio = modeloEdicaoCliente.BairroDeveSerObrigatorio,
				MensagemErro = modeloEdicaoCliente.BairroDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
				Label = "Bairro",
				InputType = CampoTextoInputType.Texto,
				QtdCaracteres = 30
			});

			itens.Add(new ItemCampoTexto
			{
				Id = Resource.Id.editText_cidadeEndereco,
				Texto = modeloEdicaoCliente.FormState.Cidade,
				Obrigatorio = modeloEdicaoCliente.CidadeDeveSerObrigatorio,
				MensagemErro = modeloEdicaoCliente.CidadeDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
				Label = "Cidade",
				InputType = CampoTextoInputType.Texto,
				QtdCaracteres = 50
			});

			// Unlike the Id-based selectors, the state selector tests whether the Estado string is
			// null or empty. When it has a value, the placeholder and the option text both come
			// from CoreFormatacao.NomeEstado, and the option id comes from IndexEstado.
			itens.Add(new ItemSeletor
			{
				Id = Resource.Id.component_estado,
				Label = "Estado",
				Placeholder =
					!string.IsNullOrEmpty(modeloEdicaoCliente.FormState.Estado)
						? CoreFormatacao.NomeEstado(modeloEdicaoCliente.FormState.Estado)
						: "Selecione um estado",
				MensagemErro = modeloEdicaoCliente.EstadoDeveSerObrigatorio ? "Preenchimento obrigatório" : null,
				Obrigatorio = modeloEdicaoCliente.EstadoDeveSerObrigatorio,
				IndiceAcao = IndiceAcaoEdicaoCliente.Seletor,
				IndiceAcaoLimpar = IndiceAcaoEdicaoCliente.Limpar,
				ClasseDeDado = typeof(Seletores.ConfiguracaoSeletorEstado).AssemblyQualifiedName,
				ItensSelecionados = string.IsNullOrEmpty(modeloEdicaoCliente.FormState.Estado)
					? new List<FragmentDeBusca.Modelo.OptionModel>()
					: new List<FragmentDeBusca.Modelo.OptionModel>
					{
						new FragmentDeBusca.Modelo.OptionModel(
							CoreFormatacao.IndexEstado(
								modeloEdicaoCliente.FormState.Estado),
							CoreFormatacao.NomeEstado(
								modeloEdicaoCliente.FormState.Estado), true, false)
						{
							// Text keeps the raw FormState.Estado value, while the displayed name
							// is the formatted one.
							Text = modeloEdicaoCliente.FormState.Estado
						}
					}
			});

			// Link item whose IndiceAcao.Link action leads to the additional addresses.
			itens.Add(new ItemLink
			{
				Id = Resource.Id.textView_enderecosAdicionais,
				Texto = "Endereços adicionais",
				Icone = Resource.Drawable.ic_edicao_mini,
				IndiceAcao = IndiceAcaoEdicaoCliente.Link
			});

			return itens;
		}

		/// <summary>
		/// Header followed by a single long-text field with an empty label, 500 characters and 5
		/// lines. It is required according to InformacoesAdicionaisDeveSerObrigatorio.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterSecaoInformacoesAdicionais(ModeloEdicaoCliente modeloEdicaoCliente) =>
			new List<BaseItemEdicaoCliente>
			{
				new BaseItemEdicaoCliente
				{
					Texto = "Informações adicionais"
				},
				new ItemCampoTexto
				{
					Id = Resource.Id.editText_informacoes_adicionais,
					Texto = modeloEdicaoCliente.FormState.InformacoesAdicionais,
					Label = string.Empty,
					Obrigatorio = modeloEdicaoCliente.InformacoesAdicionaisDeveSerObrigatorio,
					MensagemErro =
						modeloEdicaoCliente.InformacoesAdicionaisDeveSerObrigatorio
							? "Preenchimento obrigatório"
							: null,
					InputType = CampoTextoInputType.TextoLongo,
					QtdCaracteres = 500,
					QtdLinhas = 5
				}
			};

		/// <summary>
		/// Creates one phone field per stored phone and then one blank phone field. Emails follow
		/// the same pattern. For example, two phones and no emails give a header, three phone
		/// fields and one email field. Every phone field shares the same Id, and so does every
		/// email field, so only their position in the list tells them apart. A null Telefones or
		/// Emails collection makes Select throw ArgumentNullException.
		/// </summary>
		private static List<BaseItemEdicaoCliente> ObterSecaoInformacoesContato(ModeloEdicaoCliente modeloEdicaoCliente)
		{
			var itens = new List<BaseItemEdicaoCliente>
			{
				new BaseItemEdicaoCliente
				{
					Texto = "Informações de contato"
				}
			};

			itens.AddRange(modeloEdicaoCliente.FormState.Telefones.Select(telefone => CriarItemTelefone(telefone, modeloEdicaoCliente.DeveValidarTelefone)));
			itens.Add(CriarItemTelefone(string.Empty, modeloEdicaoCliente.DeveValidarTelefone));

			itens.AddRange(modeloEdicaoCliente.FormState.Emails.Select(email => CriarItemEmail(email, modeloEdicaoCliente.DeveValidarEmail)));
			itens.Add(CriarItemEmail(string.Empty, modeloEdicaoCliente.DeveValidarEmail));

			return itens;
		}

		/// <summary>
		/// The error message is set whatever the value of preenchimentoObrigatorio, unlike the
		/// other fields, which use null when not required. Whether the field is required follows
		/// DeveValidarTelefone from the caller.
		/// </summary>
		private static ItemCampoTexto CriarItemTelefone(string telefone, bool preenchimentoObrigatorio) =>
			new ItemCampoTexto
			{
				Id = Resource.Id.editText_telefone_cliente,
				Texto = telefone,
				Icone = Resource.Drawable.ic_phone_primary_color,
				Label = "Telefone",
				Obrigatorio = preenchimentoObrigatorio,
				MensagemErro = "Preenchimento obrigatório",
			};

		/// <summary>
		/// Mirrors CriarItemTelefone with the email Id, icon and label, and uses DeveValidarEmail
		/// as the required flag.
		/// </summary>
		private static ItemCampoTexto CriarItemEmail(string email, bool preenchimentoObrigatorio) =>
			new ItemCampoTexto
			{
				Id = Resource.Id.editText_email_cliente,
				Texto = email,
				Icone = Resource.Drawable.ic_edicao_email,
				Label = "E-mail",
				Obrigatorio = preenchimentoObrigatorio,
				MensagemErro = "Preenchimento obrigatório",
			};
	}
}
