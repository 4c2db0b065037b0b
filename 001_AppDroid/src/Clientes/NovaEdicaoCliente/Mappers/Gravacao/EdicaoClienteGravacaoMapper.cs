/*
 * Builds the client record to be saved from the items of the client edit screen. The public
 * extension ToEdicaoClienteFormState creates a new EdicaoClienteFormState with the logged-in
 * company's ID from the session. It then calls one private Atribuir method per field, and each one
 * finds its item in the list by Android resource id. Text fields copy the item's Texto, and
 * selector fields cast the item to ItemSeletor and take its first selected option. Phones and
 * emails collect every matching item. Suframa depends on the person type set earlier, and the
 * fiscal exception depends on the beta flag passed in.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Infraestrutura.Extensions;
using Core.Infraestrutura.Utils;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;

namespace App.Droid.Clientes.NovaEdicaoCliente.Mappers.Gravacao
{
    /// <summary>
    /// The extension methods here only read the item list and write onto the form state they
    /// receive, apart from the company ID read from the session.
    /// </summary>
    public static class EdicaoClienteGravacaoMapper
    {
        /// <summary>
        /// Each single-field id read here must be in dados, because First throws
        /// InvalidOperationException when no item matches, and one missing item makes the whole
        /// mapping fail. The Suframa and fiscal exception items may be absent only when their
        /// branch is skipped.
        /// </summary>
        public static EdicaoClienteFormState ToEdicaoClienteFormState(this List<BaseItemEdicaoCliente> dados,
            bool temAcessoAoRecursoBetaConfiguracaoSt)
        {
            // EmpresaId comes from Sessao.sessao.EmpresaLogada, so this needs a session with a
            // logged-in company before it is called.
            var clienteEditar = new EdicaoClienteFormState()
            {
                EmpresaId = Sessao.sessao.EmpresaLogada.ID,
            };
            
            clienteEditar.AtribuirTipoPessoa(dados);
            clienteEditar.AtribuirDocumento(dados);
            clienteEditar.AtribuirRazaoSocial(dados);
            clienteEditar.AtribuirNomeFantasia(dados);
            clienteEditar.AtribuirInscricaoEstadual(dados);
            // Suframa is read only when the person type came out as J (legal entity), the only
            // form that shows it, so this check must stay after AtribuirTipoPessoa. If no person
            // type was selected, TipoPessoa keeps whatever value the new form state starts with.
            if (clienteEditar.TipoPessoa == TipoPessoa.J)
            {
                clienteEditar.AtribuirSuframa(dados);
            }
            // The fiscal exception selector is looked up only when the caller passes true for the
            // beta ST configuration access. Otherwise ExcecaoFiscalId and ExcecaoFiscal keep their
            // initial values, and the list need not contain that item.
            if (temAcessoAoRecursoBetaConfiguracaoSt)
            {
                clienteEditar.AtribuirExcecaoFiscal(dados);
            }
            clienteEditar.AtribuirSegmento(dados);
            clienteEditar.AtribuirRede(dados);
            clienteEditar.AtribuirCep(dados);
            clienteEditar.AtribuirRua(dados);
            clienteEditar.AtribuirNumero(dados);
            clienteEditar.AtribuirComplemento(dados);
            clienteEditar.AtribuirBairro(dados);
            clienteEditar.AtribuirCidade(dados);
            clienteEditar.AtribuirEstado(dados);
            clienteEditar.AtribuirInformacoesAdicionais(dados);
            clienteEditar.AtribuirTelefones(dados);
            clienteEditar.AtribuirEmails(dados);

            // A new state is built on every call. Selector fields with no selection keep the
            // values the state started with.
            return clienteEditar;
        }

        private static void AtribuirTipoPessoa(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            // The item with this id must be an ItemSeletor, or the cast throws
            // InvalidCastException. Only the first selected option is used, so with several
            // selected, the rest are ignored.
            var tipoPessoaSelecionado = ((ItemSeletor)dados.First(d => d.Id == Resource.Id.component_tipo_pessoa)).ItensSelecionados.FirstOrDefault();
            if (tipoPessoaSelecionado is null)
            {
                return;
            }

            // The option's Text is converted to the enum, so it must name a TipoPessoa member such
            // as J.
            formState.TipoPessoa = tipoPessoaSelecionado.Text.ToEnum<TipoPessoa>();
        }

        /// <summary>
        /// Document, names, state registration, Suframa, address and additional information all
        /// follow this pattern: the item's Texto is copied as it stands, with no trimming or
        /// formatting in this mapper.
        /// </summary>
        private static void AtribuirDocumento(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Documento = dados.First(d => d.Id == Resource.Id.editText_cpfCnpj).Texto;
        }

        private static void AtribuirRazaoSocial(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.RazaoSocial = dados.First(d => d.Id == Resource.Id.editText_razaoSocial).Texto;
        }

        private static void AtribuirNomeFantasia(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.NomeFantasia = dados.First(d => d.Id == Resource.Id.editText_nomeFantasia).Texto;
        }

        private static void AtribuirInscricaoEstadual(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.InscricaoEstadual = dados.First(d => d.Id == Resource.Id.editText_inscricaoEstadual).Texto;
        }

        private static void AtribuirSuframa(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Suframa = dados.First(d => d.Id == Resource.Id.editText_suframa).Texto;
        }

        private static void AtribuirExcecaoFiscal(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            // Like the person type, an empty selection leaves the field empty.
            var excecaoFiscalSelecionada = ((ItemSeletor)dados.First(d => d.Id == Resource.Id.component_excecao_fiscal)).ItensSelecionados.FirstOrDefault();
            if (excecaoFiscalSelecionada is null)
            {
                return;
            }
            // Id and Option come from the same selected entry, so the stored id and the displayed
            // text always match each other.
            formState.ExcecaoFiscalId = excecaoFiscalSelecionada.Id;
            formState.ExcecaoFiscal = excecaoFiscalSelecionada.Option;
        }

        private static void AtribuirSegmento(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            // The same rule applies to segment and retail chain: the field with the id must exist,
            // and an empty selection leaves the field empty.
            var segmentoSelecionado = ((ItemSeletor)dados.First(d => d.Id == Resource.Id.component_segmento)).ItensSelecionados.FirstOrDefault();
            if (segmentoSelecionado is null)
            {
                return;
            }
            formState.SegmentoId = segmentoSelecionado.Id;
            formState.Segmento = segmentoSelecionado.Option;
        }

        private static void AtribuirRede(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            var redeSelecionada = ((ItemSeletor)dados.First(d => d.Id == Resource.Id.component_rede)).ItensSelecionados.FirstOrDefault();
            if (redeSelecionada is null)
            {
                return;
            }
            formState.RedeId = redeSelecionada.Id;
            formState.Rede = redeSelecionada.Option;
        }

        private static void AtribuirCep(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Cep = dados.First(d => d.Id == Resource.Id.editText_cep).Texto;
        }

        private static void AtribuirRua(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Rua = dados.First(d => d.Id == Resource.Id.editText_logradouroEndereco).Texto;
        }

        private static void AtribuirNumero(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Numero = dados.First(d => d.Id == Resource.Id.editText_numeroEndereco).Texto;
        }

        private static void AtribuirComplemento(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Complemento = dados.First(d => d.Id == Resource.Id.editText_complementoEndereco).Texto;
        }

        private static void AtribuirBairro(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Bairro = dados.First(d => d.Id == Resource.Id.editText_bairroEndereco).Texto;
        }

        private static void AtribuirCidade(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.Cidade = dados.First(d => d.Id == Resource.Id.editText_cidadeEndereco).Texto;
        }

        private static void AtribuirEstado(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            // The state code is the selected option's Text; the item's Texto holds its display name.
            formState.Estado = ((ItemSeletor)dados.First(d => d.Id == Resource.Id.component_estado)).ItensSelecionados.FirstOrDefault()?.Text;
        }

        private static void AtribuirInformacoesAdicionais(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            formState.InformacoesAdicionais = dados.First(d => d.Id == Resource.Id.editText_informacoes_adicionais).Texto;
        }

        private static void AtribuirTelefones(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            // Phones are a repeated item that shares one id. FindAll returns every match in list
            // order, and an empty list when there is none, so no phone items gives an empty
            // Telefones list instead of an exception.
            var telefones = dados.FindAll(d => d.Id == Resource.Id.editText_telefone_cliente);
            // Blank entries are dropped: three items holding "1111", "" and "2222" give ["1111",
            // "2222"]. Only the exact empty string is removed, so a null Texto is not equal to
            // string.Empty and is kept.
            formState.Telefones = telefones
                .Where(c => c.Texto != string.Empty)
                .Select(c => c.Texto)
                .ToList();
        }

        private static void AtribuirEmails(this EdicaoClienteFormState formState,
            List<BaseItemEdicaoCliente> dados)
        {
            // Emails follow the same rule as phones: every item with this id is collected in
            // order, entries equal to string.Empty are removed, and no items gives an empty list.
            var emails = dados.FindAll(d => d.Id == Resource.Id.editText_email_cliente);
            formState.Emails = emails
                .Where(c => c.Texto != string.Empty)
                .Select(c => c.Texto)
                .ToList();
        }
    }
}
