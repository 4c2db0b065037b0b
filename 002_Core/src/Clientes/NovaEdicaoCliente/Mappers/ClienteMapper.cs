/*
 * Copies a customer edit form into a Cliente entity field by field and rebuilds its phone and
 * e-mail lists from the form's strings, keeping an existing record's ID and Tipo when its value
 * matches a typed entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Contatos;

namespace Core.Clientes.NovaEdicaoCliente.Mappers
{
    public static class ClienteMapper
    {
        /// <summary>
        /// Overwrites the entity in place; the document goes into CNPJ and the additional
        /// information into Observacao. cliente.Telefones and cliente.Emails must already be lists,
        /// even if empty, because they are searched for matches.
        /// </summary>
        public static void MapearFormStateParaCliente(this Cliente cliente, EdicaoClienteFormState formState)
        {
            cliente.EmpresaID = formState.EmpresaId;
            cliente.Tipo = formState.TipoPessoa.ToString();
            cliente.CNPJ = formState.Documento;
            cliente.RazaoSocial = formState.RazaoSocial;
            cliente.NomeFantasia = formState.NomeFantasia;
            cliente.InscricaoEstadual = formState.InscricaoEstadual;
            cliente.Suframa = formState.Suframa;
            cliente.ExcecaoFiscalID = formState.ExcecaoFiscalId;
            cliente.SegmentoId = formState.SegmentoId;
            cliente.RedeID = formState.RedeId;

            cliente.CEP = formState.Cep;
            cliente.Rua = formState.Rua;
            cliente.Numero = formState.Numero;
            cliente.Complemento = formState.Complemento;
            cliente.Bairro = formState.Bairro;
            cliente.Cidade = formState.Cidade;
            cliente.Estado = formState.Estado;
            cliente.Observacao = formState.InformacoesAdicionais;
            cliente.Telefones = ObterTelefonesParaSalvar(cliente.Telefones, formState.Telefones);
            cliente.Emails = ObterEmailsParaSalvar(cliente.Emails, formState.Emails);
        }

        /// <summary>
        /// Blank entries are skipped and the rest trimmed and matched by exact value against the
        /// old list; unmatched ones get ID 0 and Tipo "T", and old entries missing from the form
        /// are dropped. Example: old [ID 5 "1199" Tipo "C"] with form [" 1199 ", "", "2233"] gives
        /// [ID 5 "1199" "C", ID 0 "2233" "T"].
        /// </summary>
        static List<Telefone> ObterTelefonesParaSalvar(
            List<Telefone> telefonesAntigos,
            List<string> telefonesNovos)
        {
            var telefones = new List<Telefone>();
            foreach (var telefone in telefonesNovos)
            {
                if (string.IsNullOrWhiteSpace(telefone))
                {
                    continue;
                }
                var telefoneAntigo = telefonesAntigos.FirstOrDefault(t => t.Numero == telefone.Trim());
                telefones.Add(new Telefone
                {
                    ID = telefoneAntigo?.ID ?? 0,
                    Numero = telefone.Trim(),
                    Tipo = telefoneAntigo != null ? telefoneAntigo.Tipo : "T"
                });
            }
            return telefones;
        }

        /// <summary>
        /// Same rules as for phones, matched on Email_; a value typed twice yields two entries
        /// sharing the matched ID.
        /// </summary>
        static List<Email> ObterEmailsParaSalvar(
            List<Email> emailsAntigos,
            List<string> emailsNovos)
        {
            var emails = new List<Email>();
            foreach (var email in emailsNovos)
            {
                if (string.IsNullOrWhiteSpace(email))
                {
                    continue;
                }
                var emailAntigo = emailsAntigos.FirstOrDefault(e => e.Email_ == email.Trim());
                emails.Add(new Email
                {
                    ID = emailAntigo?.ID ?? 0,
                    Email_ = email.Trim(),
                    Tipo = emailAntigo != null ? emailAntigo.Tipo : "T"
                });
            }
            return emails;
        }
    }
}
