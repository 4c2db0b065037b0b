/*
 * Screen for creating or editing a client contact, overriding the hooks of the EdicaoActivity
 * base. ConfigurarCampos finds the name and job fields and attaches their validation.
 * CarregarDados adds one editable field per stored email and phone, plus a blank one for a new
 * entry. SalvarRegistro rebuilds the contact's lists from those fields and saves. Deletion only
 * marks the contact, and it is open only to administrators, further limited by the integration
 * settings when present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using App.Droid.Utils;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using Core.Contatos;
using Android.Views;
using Core.Infraestrutura.Validacao.Interfaces;
using Core.Infraestrutura.Validacao;
using Android.Widget;

namespace App.Droid.Clientes
{
    [Activity(Label = "EdicaoContato", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class EdicaoContato : EdicaoActivity<Contato>
    {
        private EditText _nome;
        private EditText _cargo;
        private LinearLayout _listagemEmails;
        private LinearLayout _listagemTelefones;
        List<EditText> _listaEmaisViews;
        List<EditText> _listaTelefonesViews;

        protected override int BuscarLayout() => Resource.Layout.activity_edicao_contato;

        protected override void ConfigurarCampos()
        {
            // The extra defaults to 4, so a launch without it is titled as creation; the fragment
            // sends 5, which gives the edit title.
            Title = Intent.GetIntExtra("modoEdicao", 4) == 4 ? "Criar Contato" : "Edição de Contato";

            _nome = FindViewById<EditText>(Resource.Id.editTextNome);
            // Name is required and capped at 50 characters; job title is optional and capped at
            // 30.
            CampoTexto(_nome, new IValidacaoCampo[] { new ValidacaoTexto { TamanhoMaximo = 50 }, new ValidacaoObrigatorio() });

            _cargo = FindViewById<EditText>(Resource.Id.editTextCargo);
            CampoTexto(_cargo, new IValidacaoCampo[] { new ValidacaoTexto { TamanhoMaximo = 30 } });

            _listagemEmails = FindViewById<LinearLayout>(Resource.Id.llayoutListaEmailsEdicao);
            _listagemTelefones = FindViewById<LinearLayout>(Resource.Id.llayoutListaTelefonesEdicao);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_edicao, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Needs the fields found in ConfigurarCampos, and must run before SalvarRegistro, which
        /// reads the field lists created here.
        /// </summary>
        protected override void CarregarDados(Contato contato)
        {
            _nome.Text = contato.Nome;
            _cargo.Text = contato.Cargo;

            _listaEmaisViews = new List<EditText>();
            foreach (var email in contato.Emails)
                AdicionarCampo(_listagemEmails, _listaEmaisViews, Resource.String.email, TipoCampo.Email, email.Email_,
                    new IValidacaoCampo[] { new ValidacaoEmail(), new ValidacaoTexto { TamanhoMaximo = 75 } });
            // A trailing blank field lets the user add one new email; blank fields are dropped on
            // save.
            AdicionarCampo(_listagemEmails, _listaEmaisViews, Resource.String.email, TipoCampo.Email, string.Empty,
                    new IValidacaoCampo[] { new ValidacaoEmail(), new ValidacaoTexto { TamanhoMaximo = 75 } });

            _listaTelefonesViews = new List<EditText>();
            foreach (var telefone in contato.Telefones)
                AdicionarCampo(_listagemTelefones, _listaTelefonesViews, Resource.String.telefone, TipoCampo.Numerico, telefone.Numero,
                    new IValidacaoCampo[] { new ValidacaoTexto { TamanhoMaximo = 75 } });
            // Phones get only a length check, with no format validation.
            AdicionarCampo(_listagemTelefones, _listaTelefonesViews, Resource.String.telefone, TipoCampo.Numerico, string.Empty,
                    new IValidacaoCampo[] { new ValidacaoTexto { TamanhoMaximo = 75 } });
        }

        protected override void SalvarRegistro(Contato contato)
        {
            // A missing ClienteID extra gives 0.
            contato.ClienteID = Intent.GetIntExtra("ClienteID", 0);
            contato.Nome = _nome.Text;
            contato.Cargo = _cargo.Text;

            // The stored list is set aside before it is replaced so its IDs and types can be
            // matched below; clearing a field therefore removes that email from the contact.
            var listaEmails = contato.Emails;
            contato.Emails = new List<Email>();
            foreach (var email in _listaEmaisViews)
            {
                if (!string.IsNullOrWhiteSpace(email.Text))
                {
                    // Matching is by exact, case-sensitive text after trimming the field. A match
                    // keeps the stored ID and Tipo. Edited or new text gets ID 0 and the commercial type "T".
                    var emailOld = listaEmails.Where(e => e.Email_ == email.Text.Trim()).FirstOrDefault();
                    contato.Emails.Add(new Email()
                    {
                        Email_ = email.Text.Trim(),
                        Tipo = emailOld?.Tipo ?? "T",
                        ID = emailOld?.ID ?? 0
                    });
                }
            }

            var listaTelefones = contato.Telefones;
            contato.Telefones = new List<Telefone>();
            foreach (var telefone in _listaTelefonesViews)
            {
                if (!string.IsNullOrWhiteSpace(telefone.Text))
                {
                    // Phones match the same way, on the trimmed number exactly as typed.
                    var telefoneOld = listaTelefones.Where(e => e.Numero == telefone.Text.Trim()).FirstOrDefault();
                    contato.Telefones.Add(new Telefone()
                    {
                        Numero = telefone.Text.Trim(),
                        Tipo = telefoneOld?.Tipo ?? "T",
                        ID = telefoneOld?.ID ?? 0
                    });
                }
            }

            contato.Salvar();
        }

        protected override bool PermiteExcluir(Contato registro) => ColaboradorPodeExcluir();

        internal static bool ColaboradorPodeExcluir()
        {
            // The logged collaborator's administrator flag decides; integration settings, when
            // present, can only withdraw the permission, never grant it.
            var permite = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId).Administrador;
            if (Sessao.sessao.ConfiguracaoIntegracao != null)
                permite &= Sessao.sessao.ConfiguracaoIntegracao.AlterarClientes;
            return permite;
        }

        protected override void ExcluirRegistro(Contato registro)
        {
            // Deletion only sets Excluido and saves, so the record stays and
            // ContatoClienteFragment filters it out.
            registro.Excluido = true;
            registro.Salvar();
        }
    }
}
