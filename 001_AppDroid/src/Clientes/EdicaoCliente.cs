/*
 * Runs the Android screen that creates and edits a customer, built on the generic EdicaoActivity
 * base, which calls the hooks ConfigurarCampos, CarregarDados, SalvarRegistro, PermiteExcluir and
 * ExcluirRegistro. ConfigurarCampos finds the views and registers their validations, asking
 * CadastroClienteController which fields the logged company makes mandatory. CarregarDados then
 * copies a Cliente into the widgets, and SalvarRegistro copies the widgets back and persists them.
 * The person-type spinner switches the form between a company (CNPJ) layout and an individual
 * (CPF) layout, and also decides which document check runs. A CNPJ lookup runs on a thread-pool
 * thread and fills the address on the UI thread, while the delivery-address screen is opened
 * through a result launcher whose callback reloads the customer from the local database.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using App.Droid.Pedidos;
using App.Droid.Utils;
using Core.Administrativo.RecursosBeta;
using Core.Clientes;
using Core.Clientes.ConsultaNaReceita;
using Core.Clientes.Segmentos;
using Core.Colaboradores;
using Core.Contatos;
using Core.Impostos.ExcecoesFiscais;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Interfaces;
using Google.Android.Material.TextField;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace App.Droid.Clientes
{

    /// <summary>
    /// Orientation and screen-size changes are declared as handled by the activity, so Android does
    /// not recreate it on rotation and the typed values stay in the widgets; the instance-state
    /// methods below cover other recreations.
    /// </summary>
    [Activity(Label = "EdicaoCliente", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class EdicaoCliente : EdicaoActivity<Cliente>
    {
        /// <summary>
        /// Bundle keys under which OnSaveInstanceState stores the non-blank email and phone texts
        /// and OnRestoreInstanceState reads them back.
        /// </summary>
        const string nomebundleEmails = "_emails";
        const string nomebundleTelefones = "_telefones";

        /// <summary>
        /// Created in ConfigurarCampos for the logged company; its ...DeveSerObrigatorio flags
        /// decide which validations each field receives, so it has to exist before any field setup
        /// reads those flags.
        /// </summary>
        private CadastroClienteController _cadastroClienteController;

        /// <summary>
        /// Customer currently shown, assigned in CarregarDados; OcultarCamposRemovidos, the
        /// duplicate CPF/CNPJ check and the delivery-address flow all read it, so they rely on
        /// CarregarDados having run first.
        /// </summary>
        private Cliente _cliente;
        private Spinner _tipoPessoa;
        private Button _buscarCnpj;
        private EditText _razaoSocial;
        private TextInputLayout _labelRazaoSocial;
        private EditText _nomeFantasia;
        private TextInputLayout _painelNomeFantasia;
        private EditText _cnpj;
        private TextInputLayout _labelCnpj;
        private EditText _inscricaoEstadual;
        private TextInputLayout _painelInscricaoEstadual;
        private EditText _suframa;
        private TextInputLayout _painelSuframa;
        private TextView _tvAvisoClienteSuframa;
        private EditText _ramoAtividade;
        private TextInputLayout _painelRamoAtividade;
        private EditText _anoFundacao;
        private TextInputLayout _painelAnoFundacao;
        private EditText _endereco;
        private EditText _numero;
        private EditText _complemento;
        private EditText _cep;
        private EditText _bairro;
        private EditText _cidade;
        private Spinner _estado;
        private LinearLayout _painelExcecaoFiscalSpinner;
        private Spinner _excecaoFiscalSpinner;
        private Spinner _segmentacaoClienteSpinner;
        private EditText _infoAdicionais;
        private LinearLayout _painelEmails;
        private List<EditText> _emails;
        private LinearLayout _painelTelefones;
        private List<EditText> _telefones;
        /// <summary>
        /// Shows the outcome of the CNPJ lookup, either the no-connection text or the message
        /// returned by the query.
        /// </summary>
        private TextView _feddbackBuscarCnpj;
        private ProgressBar _loading;

        /// <summary>
        /// Set in ConfigurarCampoExcecaoFiscal from the company's beta access; the tax-exception
        /// spinner only gets an adapter when this is true, so CarregarDados and SalvarRegistro test
        /// it before casting or reading that adapter.
        /// </summary>
        private bool _betaConfiguracaoSt;
        private CampoSelecionarRedeDoClienteView _campoSelecionarRede;
        /// <summary>
        /// Registered once in OnCreate and later used to open the delivery-address listing; its
        /// callback reloads the customer when that screen returns.
        /// </summary>
        private AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherListagemEnderecoEntrega;

        /// <summary>
        /// Lista de validacoes condicionais para inscricao estadual, sendo necessaria atribuicao dinamica ao campo de texto
        /// </summary>
        private List<IValidacaoCampo> _validacoesInscricaoEstadual;

        /// <summary>
        /// Lista de validacoes dinamicas e condicionais do campo de nome fantasia
        /// </summary>
        private List<IValidacaoCampo> _validacoesNomeFantasia;

        /// <summary>
        /// Start as empty lists rather than null so OnResume can call Any() on a first launch where
        /// nothing was restored; OnRestoreInstanceState replaces them and OnResume clears them
        /// after rebuilding the fields.
        /// </summary>
        private IList<string> _emailsRestaurados = new List<string>();
        private IList<string> _telefonesRestaurados = new List<string>();

        /// <summary>
        /// Copies the company data returned by the CNPJ lookup into the name and address widgets;
        /// document number, state registration and contact fields are left as typed.
        /// </summary>
        private void PreencherFormulario(DadosDoCliente valores)
        {
            _nomeFantasia.Text = valores.NomeFantasia;
            _razaoSocial.Text = valores.RazaoSocial;
            _endereco.Text = valores.Endereco;
            _numero.Text = valores.Numero;
            // Only digits are kept so the numeric CEP field accepts it, e.g. "12345-678" becomes
            // "12345678".
            _cep.Text = Formatar.SomenteNumeros(valores.Cep);
            _complemento.Text = valores.Complemento;
            _bairro.Text = valores.Bairro;
            _cidade.Text = valores.Cidade;
            var siglaEstado = valores.Estado;
            // The state arrives as a sigla, and Formatacao.IndexEstado turns it into the spinner
            // position that SalvarRegistro later maps back with SiglaEstado.
            _estado.SetSelection(Formatacao.IndexEstado(siglaEstado));
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The result launcher is registered here, during creation, because the AndroidX
            // activity-result API only accepts registrations before the activity reaches the
            // started state.
            RegistrarCallbacksActivityResultLauncher();
        }

        private void RegistrarCallbacksActivityResultLauncher()
        {
            _activityResultLauncherListagemEnderecoEntrega = this.RegistrarCallbackActivityResultLauncher(OnActivityResultListagemEnderecoEntrega);
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            // Adds this screen's menu entries before the base class adds its own handling.
            MenuInflater.Inflate(Resource.Menu.menu_edicao_cliente, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Tells the base activity which layout to inflate before ConfigurarCampos looks up the
        /// views by id.
        /// </summary>
        protected override int BuscarLayout()
        {
            return Resource.Layout.EdicaoCliente;
        }



        /// <summary>
        /// Wires every widget to its validations; each CampoTexto, CampoNumerico, CampoSpinner or
        /// CampoTextoLongo call registers one field with its rules, and the mandatory rule is
        /// appended only when the controller says the company requires that field.
        /// </summary>
        protected override void ConfigurarCampos()
        {
            Title = "Novo Cliente";
            _cadastroClienteController = new CadastroClienteController(Sessao.sessao.EmpresaLogada.ID);
            _feddbackBuscarCnpj = FindViewById<TextView>(Resource.Id.feedbackCNPJ);

            // These rule instances are shared by several fields, so a change to one of them, such
            // as a maximum length, affects every field that receives it.
            ValidacaoObrigatorio obrigatorio = new ValidacaoObrigatorio();
            ValidacaoTexto validacaoRazaoSocial = new ValidacaoTexto() { TamanhoMaximo = 100 };
            ValidacaoTexto validacaoNomeFantasia = new ValidacaoTexto() { TamanhoMaximo = 50 };

            _buscarCnpj = FindViewById<Button>(Resource.Id.btBuscarCnpj);
            _buscarCnpj.Click += BuscarCNPJ;

            _tipoPessoa = FindViewById<Spinner>(Resource.Id.inputTipoPessoa);
            // Each selection change reruns TipoPessoaAlterado, which swaps labels, visibility and
            // validations between company and individual.
            _tipoPessoa.ItemSelected += TipoPessoaAlterado;

            _razaoSocial = FindViewById<EditText>(Resource.Id.inputRazaoSocial);
            _labelRazaoSocial = FindViewById<TextInputLayout>(Resource.Id.labelRazaoSocial);
            CampoTexto(_razaoSocial, validacaoRazaoSocial, obrigatorio);

            _nomeFantasia = FindViewById<EditText>(Resource.Id.inputNomeFantasia);
            _painelNomeFantasia = FindViewById<TextInputLayout>(Resource.Id.labelNomeFantasia);

            // Kept in a field rather than only passed to CampoTexto so TipoPessoaAlterado can
            // reattach the same rules after the user switches back to company.
            _validacoesNomeFantasia = new List<IValidacaoCampo>()
            {
                validacaoRazaoSocial
            };
            if (_cadastroClienteController.NomeFantasiaDeveSerObrigatorio)
            {
                _validacoesNomeFantasia.Add(obrigatorio);
                CampoTexto(_nomeFantasia, validacaoRazaoSocial, obrigatorio);
            }
            else
            {
                CampoTexto(_nomeFantasia, validacaoRazaoSocial);
            }

            _painelInscricaoEstadual = FindViewById<TextInputLayout>(Resource.Id.labelIE);

            _cnpj = FindViewById<EditText>(Resource.Id.inputCNPJ);
            _labelCnpj = FindViewById<TextInputLayout>(Resource.Id.labelCNPJ);
            // The document check is a dynamic function, so it reads the person-type spinner at
            // validation time instead of being fixed here; with both controller flags on, the
            // chain becomes document check, mandatory, then duplicate check.
            IValidacaoCampo[] validacoesCnpj = new IValidacaoCampo[]
            {
                new ValidacaoDinamico() { Funcao = new ValidarDinamico(FuncaoValidacaoCnpj) }
            };
            if (_cadastroClienteController.CpfCnpjDeveSerObrigatorio)
            {
                validacoesCnpj = validacoesCnpj.Append(obrigatorio).ToArray();
            }
            if (_cadastroClienteController.DeveValidarCnpjJaCadastrado)
            {
                // The duplicate check goes through ValidarCpfCnpjCadastrado, which writes the
                // current number and type into _cliente before asking the controller.
                validacoesCnpj = validacoesCnpj.Append(new ValidacaoDinamico() { Funcao = new ValidarDinamico(ValidarCpfCnpjCadastrado) }).ToArray();
            }
            CampoNumerico(_cnpj, validacoesCnpj);

            _inscricaoEstadual = FindViewById<EditText>(Resource.Id.inputIE);

            // Held in a field for the same reason as the nome fantasia rules: TipoPessoaAlterado
            // reattaches this list when the company layout is shown again.
            _validacoesInscricaoEstadual = new List<IValidacaoCampo>()
            {
                new ValidacaoTexto() { TamanhoMaximo = 30 }
            };
            if (_cadastroClienteController.InscricaoEstadualDeveSerObrigatorio)
            {
                _validacoesInscricaoEstadual.Add(obrigatorio);
                CampoTexto(_inscricaoEstadual, new ValidacaoTexto() { TamanhoMaximo = 30 }, obrigatorio);
            }
            else
            {
                CampoTexto(_inscricaoEstadual, new ValidacaoTexto() { TamanhoMaximo = 30 });
            }

            _tvAvisoClienteSuframa = FindViewById<TextView>(Resource.Id.tvAvisoClienteSuframa);
            _suframa = FindViewById<EditText>(Resource.Id.inputSuframa);
            _painelSuframa = FindViewById<TextInputLayout>(Resource.Id.labelSuframa);
            // Suframa is never mandatory here and is limited to 20 characters; the individual
            // layout clears and hides it.
            CampoTexto(_suframa, new ValidacaoTexto() { TamanhoMaximo = 20 });

            _ramoAtividade = FindViewById<EditText>(Resource.Id.inputRamoAtividade);
            _painelRamoAtividade = FindViewById<TextInputLayout>(Resource.Id.labelRamoAtividade);
            CampoTexto(_ramoAtividade, validacaoRazaoSocial);

            _anoFundacao = FindViewById<EditText>(Resource.Id.inputAnoFund);
            _painelAnoFundacao = FindViewById<TextInputLayout>(Resource.Id.labelAnoFund);
            // Accepts whole years from 1900 to 2100; SalvarRegistro turns a blank value into null
            // and any other value into an int.
            CampoTexto(_anoFundacao, new ValidacaoInteiro() { ValorMinimo = 1900, ValorMaximo = 2100 });

            // The email and phone panels start empty here; CarregarDados fills them from the
            // customer and adds one blank field to each.
            _painelEmails = FindViewById<LinearLayout>(Resource.Id.painelEmails);
            _emails = new List<EditText>();
            _painelTelefones = FindViewById<LinearLayout>(Resource.Id.painelTelefones);
            _telefones = new List<EditText>();

            _endereco = FindViewById<EditText>(Resource.Id.inputEnderecoCliente);
            if (_cadastroClienteController.EnderecoDeveSerObrigatorio)
            {
                CampoTexto(_endereco, validacaoRazaoSocial, obrigatorio);
            }
            else
            {
                CampoTexto(_endereco, validacaoRazaoSocial);
            }

            _numero = FindViewById<EditText>(Resource.Id.inputNumeroCliente);
            if (_cadastroClienteController.NumeroDeveSerObrigatorio)
            {
                CampoTexto(_numero, new ValidacaoTexto() { TamanhoMaximo = 100 }, obrigatorio);
            }
            else
            {
                CampoTexto(_numero, new ValidacaoTexto() { TamanhoMaximo = 100 });
            }

            _complemento = FindViewById<EditText>(Resource.Id.inputComplementoCliente);
            if (_cadastroClienteController.ComplementoDeveSerObrigatorio)
            {
                CampoTexto(_complemento, validacaoNomeFantasia, obrigatorio);
            }
            else
            {
                CampoTexto(_complemento, validacaoNomeFantasia);
            }

            _cep = FindViewById<EditText>(Resource.Id.inputCepCliente);
            if (_cadastroClienteController.CepDeveSerObrigatorio)
            {
                CampoNumerico(_cep, new ValidacaoCEP(), obrigatorio);
            }
            else
            {
                CampoNumerico(_cep, new ValidacaoCEP());
            }

            _bairro = FindViewById<EditText>(Resource.Id.inputBairroCliente);
            if (_cadastroClienteController.BairroDeveSerObrigatorio)
            {
                CampoTexto(_bairro, new ValidacaoTexto() { TamanhoMaximo = 30 }, obrigatorio);
            }
            else
            {
                CampoTexto(_bairro, new ValidacaoTexto() { TamanhoMaximo = 30 });
            }

            _cidade = FindViewById<EditText>(Resource.Id.inputCidadeCliente);
            if (_cadastroClienteController.CidadeDeveSerObrigatorio)
            {
                CampoTexto(_cidade, new ValidacaoTexto() { TamanhoMaximo = 50 }, obrigatorio);
            }
            else
            {
                CampoTexto(_cidade, new ValidacaoTexto() { TamanhoMaximo = 50 });
            }

            _estado = FindViewById<Spinner>(Resource.Id.inputEstadoCliente);
            // The state spinner gets a validation only when it is mandatory; otherwise any
            // position, including the first, is accepted.
            if (_cadastroClienteController.EstadoDeveSerObrigatorio)
            {
                CampoSpinner(_estado, obrigatorio);
            }

            // Both helpers run after the controller exists, because the segment spinner reads its
            // mandatory flag and the tax-exception spinner depends on the beta check.
            ConfigurarCampoExcecaoFiscal();
            ConfigurarCampoSegmentacaoCliente();

            _infoAdicionais = FindViewById<EditText>(Resource.Id.inputInfoAdicionaisCliente);
            if (_cadastroClienteController.InformacoesAdicionaisDeveSerObrigatorio)
            {
                CampoTextoLongo(_infoAdicionais, new ValidacaoTexto() { TamanhoMaximo = 500 }, obrigatorio);
            }
            else
            {
                CampoTextoLongo(_infoAdicionais, new ValidacaoTexto() { TamanhoMaximo = 500 });
            }

            // The progress bar is shown and hidden by BuscarCNPJ and ConsultaEhValida around the
            // lookup.
            _loading = FindViewById<ProgressBar>(Resource.Id.progressBarCNPJ);
            var botaoEnderecoEntrega = FindViewById<Button>(Resource.Id.btEnderecoEntrega);
            botaoEnderecoEntrega.Visibility = ViewStates.Visible;
            // The delivery-address button is forced visible, whatever the layout declares, and
            // handled by BotaoEnderecoAdicionalClicado.
            botaoEnderecoEntrega.Click += BotaoEnderecoAdicionalClicado;
        }

        private void ConfigurarCampoDeEdicaoDaRedeDoCliente()
        {
            // Rebuilt on every CarregarDados call so the network field reflects the customer just
            // loaded, including one reloaded after the address screen returns.
            _campoSelecionarRede = CampoSelecionarRedeDoClienteView.Make(this, _cliente);
        }

        private void BotaoEnderecoAdicionalClicado(object sender, EventArgs e)
        {
            // An ID of 0 means the customer has not been saved yet, and delivery addresses need a
            // saved customer ID to attach to.
            if (_cliente.ID == 0)
            {
                // Validation runs before the dialog is offered, so the user is never asked to save
                // a form that would fail.
                if (!ValidarDados())
                {
                    return;
                }
                // Yes/No dialog whose buttons are relabelled to Cancel and Save-and-continue; the
                // handler below decides what each one does.
                CustomDialog dialog = new CustomDialog(this, TipoDialog.SimNao, string.Empty,
                "Para cadastrar endereços adicionais você deve salvar o novo cliente");
                dialog.FindViewById<Button>(Resource.Id.btnDialogNao).Text = "Cancelar";
                dialog.FindViewById<Button>(Resource.Id.btnDialogSim).Text = "Salvar e continuar";
                dialog.Show();
                dialog.BotaoClicado += (botao) =>
                {
                    // Saving comes before launching so the listing receives the ID the save
                    // produced instead of 0.
                    if (botao == TipoBotao.Sim)
                    {
                        SalvarRegistro(registro);
                        InicializarActivityListagemEnderecoDeEntrega();
                    }
                    else
                    {
                        dialog.Dismiss();
                    }
                };
            }
            else
            {
                InicializarActivityListagemEnderecoDeEntrega();
            }        
        }

        private void InicializarActivityListagemEnderecoDeEntrega()
        {
            // The listing receives the customer ID under "clienteId" and this activity's class
            // name under "activityPai".
            Intent intent = new Intent(this, typeof(ListagemEnderecoDeEntregaActivity));
            Bundle extras = new Bundle();
            extras.PutInt("clienteId", _cliente.ID);
            extras.PutString("activityPai", this.LocalClassName);
            intent.PutExtras(extras);
            // Launched through the registered launcher so the result comes back to
            // OnActivityResultListagemEnderecoEntrega.
            _activityResultLauncherListagemEnderecoEntrega.Launch(intent);
        }

        private void ConfigurarCampoExcecaoFiscal()
        {
            _painelExcecaoFiscalSpinner = FindViewById<LinearLayout>(Resource.Id.painelExcecaoFiscal);
            _excecaoFiscalSpinner = FindViewById<Spinner>(Resource.Id.inputExcecaoFiscal);
            AcessoRecursoBetaGateway gatewayRecursoBeta = new AcessoRecursoBetaGateway(Sessao.sessao.EmpresaLogada.ID);
            // The beta resource name decides whether tax exceptions appear at all; without access
            // the panel is hidden and its spinner keeps no adapter.
            _betaConfiguracaoSt = gatewayRecursoBeta.TemAcessoARecurso("Configuracao ST");
            if (_betaConfiguracaoSt)
            {
                _painelExcecaoFiscalSpinner.Visibility = ViewStates.Visible;
                ExcecaoFiscalGatewaySQLite excecaoFiscalGateway = new ExcecaoFiscalGatewaySQLite();
                List<IExcecaoFiscal> excecoesFiscais = excecaoFiscalGateway.ObterExcecoesFiscais();
                // A "Selecione" entry is inserted at position 0, so every real exception moves
                // down one position.
                excecoesFiscais.Insert(0, new ExcecaoFiscal()
                {
                    Nome = "Selecione"
                });
                // ArrayAdapter shows each item through its ToString, and CarregarDados and
                // SalvarRegistro read items back through this same adapter.
                ArrayAdapter<IExcecaoFiscal> adapter = new ArrayAdapter<IExcecaoFiscal>(this, Android.Resource.Layout.SimpleListItem1, excecoesFiscais);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
                _excecaoFiscalSpinner.Adapter = adapter;
            }
            else
            {
                _painelExcecaoFiscalSpinner.Visibility = ViewStates.Gone;
            }
        }

        private void ConfigurarCampoSegmentacaoCliente()
        {
            _segmentacaoClienteSpinner = FindViewById<Spinner>(Resource.Id.inputSegmentacao);

            SegmentacaoClientesGatewaySQLite gateway = new SegmentacaoClientesGatewaySQLite();
            List<ISegmentoClientes> segmentacoes = gateway.ObterSegmentacaoClientes();
            // The "Selecione" entry takes position 0, as in the tax-exception list; its ID is what
            // SalvarRegistro compares with 0 to decide whether to store null.
            segmentacoes.Insert(0, new SegmentacaoClientes()
            {
                NomeSegmentacao = "Selecione"
            });
            ArrayAdapter<ISegmentoClientes> adapter = new ArrayAdapter<ISegmentoClientes>(this, Android.Resource.Layout.SimpleListItem1, segmentacoes);
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleDropDownItem1Line);
            _segmentacaoClienteSpinner.Adapter = adapter;

            // This spinner is populated for every company, unlike the tax exceptions, so
            // SalvarRegistro reads it without a beta check.
            if (_cadastroClienteController.SegmentoClienteDeveSerObrigatorio)
            {
                CampoSpinner(_segmentacaoClienteSpinner, new ValidacaoObrigatorio());
            }
        }

        private ErroValidacao FuncaoValidacaoCnpj(string dados)
        {
            // Position 0 of the person-type spinner is company (CNPJ) and any other position is
            // individual (CPF), the same mapping used when loading and saving.
            if (_tipoPessoa.SelectedItemPosition == 0)
            {
                return new ValidacaoCNPJ().Validar(dados);
            }
            return new ValidacaoCPF().Validar(dados);
        }

        private ErroValidacao ValidarCpfCnpjCadastrado(string dados)
        {
            // Writes the digits-only number and the type letter into _cliente as a side effect, so
            // the controller checks the values currently typed rather than the stored ones.
            _cliente.CNPJ = Formatar.SomenteNumeros(_cnpj.Text);
            _cliente.Tipo = _tipoPessoa.SelectedItemPosition == 1 ? "F" : "J";
            return _cadastroClienteController.ValidarCpfCnpjCadastrado(_cliente);
        }

        private void BuscarCNPJ(object sender, EventArgs e)
        {
            // The button is disabled and the spinner shown first, so a second tap cannot start
            // another lookup while one is running.
            _loading.Visibility = ViewStates.Visible;
            AtivarBotaoCnpj(false);
            _feddbackBuscarCnpj.Visibility = ViewStates.Gone;
            ConnectivityManager cm = (ConnectivityManager)GetSystemService(ConnectivityService);
            NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
            // Without an active connected network the lookup is skipped, the no-connection message
            // is shown and the button is re-enabled at once.
            if (activeNetwork == null || !activeNetwork.IsConnected)
            {
                _feddbackBuscarCnpj.Text = Resources.GetString(Resource.String.sem_conexao_internet);
                _feddbackBuscarCnpj.Visibility = ViewStates.Visible;
                _loading.Visibility = ViewStates.Gone;
                AtivarBotaoCnpj(true);
            }
            else
            {
                // The query is awaited synchronously on a thread-pool thread, which keeps the UI
                // thread free while the network call runs.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    var consultaCnpj = ConsultarClientePorCnpjNaReceita.Executar(
                        Formatar.SomenteNumeros(_cnpj.Text)).ConfigureAwait(false).GetAwaiter().GetResult();

                    // Widgets may only be touched on the UI thread, so the result is handed back
                    // through RunOnUiThread.
                    RunOnUiThread(() =>
                    {
                        try
                        {
                            if (ConsultaEhValida(consultaCnpj))
                            {
                                var valores = consultaCnpj.Dados;
                                PreencherFormulario(valores);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error while filling the form is logged instead of ending the
                            // activity, and the finally block still restores the button and hides
                            // the spinner.
                            DevLogGateway.LogarErro(ex);
                        }
                        finally
                        {
                            AtivarBotaoCnpj(true);
                            _loading.Visibility = ViewStates.Gone;
                        }
                    });
                });
            }
        }

        private bool ConsultaEhValida(RetornoConsultarClientePorCnpjNaReceita consulta)
        {
            // A blank Erro means the query succeeded; otherwise the query's Mensagem text is shown
            // to the user and the form is left as it was.
            if (string.IsNullOrWhiteSpace(consulta.Erro))
            {
                return true;
            }

            _feddbackBuscarCnpj.Text = consulta.Mensagem;
            _feddbackBuscarCnpj.Visibility = ViewStates.Visible;
            _loading.Visibility = ViewStates.Gone;

            return false;
        }

        private void AtivarBotaoCnpj(bool ativo)
        {
            _buscarCnpj.Enabled = ativo;
            // The background colour is changed together with Enabled so a disabled button also
            // looks disabled.
            _buscarCnpj.SetBackgroundResource(ativo ? Resource.Color.print_button_spinner_color_enabled : Resource.Color.print_button_spinner_color_disabled);
        }

        protected override void CarregarDados(Cliente cliente)
        {
            _cliente = cliente;
            // New customers (ID 0) keep the "Novo Cliente" title set in ConfigurarCampos; saved
            // ones show their name.
            if (cliente.ID != 0) Title = cliente.Nome;

            // Type "F" selects position 1 (individual); any other value selects position 0
            // (company), which also triggers TipoPessoaAlterado.
            _tipoPessoa.SetSelection(cliente.Tipo.Equals("F") ? 1 : 0);
            _razaoSocial.Text = cliente.RazaoSocial;
            _nomeFantasia.Text = cliente.NomeFantasia;
            _cnpj.Text = Formatacao.CpfCnpj(cliente.CNPJ);
            _inscricaoEstadual.Text = cliente.InscricaoEstadual;
            _suframa.Text = cliente.Suframa;
            _ramoAtividade.Text = cliente.RamoAtividade;
            // A null or 0 founding year shows as an empty field, so an unknown year never appears
            // as "0".
            _anoFundacao.Text = cliente.AnoFundacao == null || cliente.AnoFundacao == 0
                ? string.Empty
                : cliente.AnoFundacao.ToString();

            // Old email validations are removed and the list and panel emptied before new fields
            // are added, so reloading the same activity does not stack fields or rules.
            var emails = cliente.Emails.Select(x => x.Email_);
            RemoverValidacoesPorTipo(typeof(ValidacaoEmail));
            _painelEmails.Post(() => _painelEmails.RemoveAllViews());
            _emails.Clear();
            AdicionarCamposDeEmail(emails);
            var telefones = cliente.Telefones.Select(x => x.Numero);
            RemoverValidacoesPorTipo(typeof(ValidacaoTelefone));
            _painelTelefones.Post(() => _painelTelefones.RemoveAllViews());
            _telefones.Clear();
            AdicionarCamposDeTelefone(telefones);

            // When the company requires an email, the mandatory rule is added only to the first
            // field found carrying an email validation; other email fields stay optional.
            if (_cadastroClienteController.DeveValidarEmail)
            {
                ValidacoesEditText.Values.FirstOrDefault(
                        x => x.Any(c => c.GetType() == typeof(ValidacaoEmail)))
                    ?.Add(new ValidacaoObrigatorio());
            }
            if (_cadastroClienteController.DeveValidarTelefone)
            {
                ValidacoesEditText.Values.FirstOrDefault(
                        x => x.Any(c => c.GetType() == typeof(ValidacaoTelefone)))
                    ?.Add(new ValidacaoObrigatorio());
            }

            _endereco.Text = cliente.Rua;
            _numero.Text = cliente.Numero;
            _complemento.Text = cliente.Complemento;
            _cep.Text = cliente.CEP;
            _bairro.Text = cliente.Bairro;
            _cidade.Text = cliente.Cidade;
            _estado.SetSelection(Formatacao.IndexEstado(cliente.Estado));

            // Only the beta case has an adapter on this spinner; the loop selects the position
            // whose item ID equals the stored exception, and if several match, the last one wins.
            if (_betaConfiguracaoSt && cliente.ExcecaoFiscalID is not null)
            {
                var adapter = (_excecaoFiscalSpinner.Adapter as ArrayAdapter<IExcecaoFiscal>);
                for(int i = 0; i < _excecaoFiscalSpinner.Count; i++)
                {
                    var excecaoFiscalId = adapter.GetItem(i).ID;
                    if(excecaoFiscalId == cliente.ExcecaoFiscalID.GetValueOrDefault())
                    {
                        _excecaoFiscalSpinner.SetSelection(i);
                    }
                }
            }

            _infoAdicionais.Text = cliente.Observacao;

            // Same lookup for the segment; if no item matches, the spinner keeps its current
            // position.
            if (cliente.SegmentoId != null)
            {
                var adapter = (_segmentacaoClienteSpinner.Adapter as ArrayAdapter<ISegmentoClientes>);
                for (int i = 0; i < _segmentacaoClienteSpinner.Count; i++)
                {
                    var segmentoIdCliente = adapter.GetItem(i).ID;
                    if (segmentoIdCliente == cliente.SegmentoId.GetValueOrDefault())
                    {
                        _segmentacaoClienteSpinner.SetSelection(i);
                    }
                }
            }

            // Runs after the values are set so the activity and year panels are hidden when the
            // loaded customer has no value for them.
            OcultarCamposRemovidos();
            ConfigurarCampoDeEdicaoDaRedeDoCliente();
        }

        protected override void SalvarRegistro(Cliente cliente)
        {
            cliente.IsNovoRegistro();

            // Position 0 saves "J", anything else "F", the reverse of the mapping in
            // CarregarDados.
            cliente.Tipo = _tipoPessoa.SelectedItemPosition == 0 ? "J" : "F";
            cliente.RazaoSocial = _razaoSocial.Text.Trim();
            cliente.NomeFantasia = _nomeFantasia.Text.Trim();
            // Removes the mask characters, e.g. "11.222.333/0001-44" becomes "11222333000144".
            cliente.CNPJ = _cnpj.Text.Replace(".", "").Replace("-", "").Replace("/", "").Trim();
            cliente.InscricaoEstadual = _inscricaoEstadual.Text.Trim();
            cliente.Suframa = _suframa.Text.Trim();
            cliente.RamoAtividade = _ramoAtividade.Text.Trim();
            // A blank year is stored as null; any other text goes through Convert.ToInt32.
            cliente.AnoFundacao = string.IsNullOrWhiteSpace(_anoFundacao.Text) ? null : Convert.ToInt32(_anoFundacao.Text);
            cliente.Rua = _endereco.Text.Trim();
            cliente.Numero = _numero.Text.Trim();
            cliente.Complemento = _complemento.Text.Trim();
            cliente.CEP = Formatar.SomenteNumeros(_cep.Text);
            cliente.Bairro = _bairro.Text.Trim();
            cliente.Cidade = _cidade.Text.Trim();
            cliente.Estado = Formatacao.SiglaEstado(_estado.SelectedItemPosition);

            // Position 0 holds the placeholder; an item with ID 0 is saved as null so the customer
            // is left without an exception.
            if (_betaConfiguracaoSt)
            {
                var excecaoFiscal = (_excecaoFiscalSpinner.Adapter as ArrayAdapter<IExcecaoFiscal>).GetItem(_excecaoFiscalSpinner.SelectedItemPosition);
                cliente.ExcecaoFiscalID = excecaoFiscal.ID == 0 ? null : excecaoFiscal.ID;
            }

            var segmentoCliente = (_segmentacaoClienteSpinner.Adapter as ArrayAdapter<ISegmentoClientes>).GetItem(_segmentacaoClienteSpinner.SelectedItemPosition);
            cliente.SegmentoId = segmentoCliente.ID == 0 ? null : segmentoCliente.ID;

            var emailsCliente = cliente.Emails;
            cliente.Emails = new List<Email>();
            foreach (var email in _emails)
            {
                if (!string.IsNullOrWhiteSpace(email.Text))
                {
                    // Matching is by trimmed text and takes the first hit, so two fields with the
                    // same address both receive the same stored ID.
                    var emailCliente = emailsCliente.FirstOrDefault(e => e.Email_ == email.Text.Trim());
                    cliente.Emails.Add(new Email
                    {
                        Email_ = email.Text.Trim(), Tipo = emailCliente?.Tipo ?? "T",
                        ID = emailCliente?.ID ?? 0
                    });
                }
            }

            // Phones follow the email rule: a known number keeps its ID and Tipo, a new one gets
            // ID 0 and "T", and blank fields are dropped.
            var telefonesCliente = cliente.Telefones;
            cliente.Telefones = new List<Telefone>();
            foreach (var telefone in _telefones)
            {
                if (!string.IsNullOrWhiteSpace(telefone.Text))
                {
                    var telefoneCliente = telefonesCliente.FirstOrDefault(e => e.Numero == telefone.Text.Trim());
                    cliente.Telefones.Add(new Telefone()
                    {
                        Numero = telefone.Text.Trim(), Tipo = telefoneCliente?.Tipo ?? "T",
                        ID = telefoneCliente?.ID ?? 0
                    });
                }
            }

            // The record is always tied to the company in the current session, whatever company it
            // had before.
            cliente.EmpresaID = Sessao.sessao.EmpresaLogada.ID;
            cliente.Observacao = _infoAdicionais.Text.Trim();

            cliente.Salvar();
        }

        protected override bool PermiteExcluir(Cliente cliente)
        {
            // Deletion needs the logged collaborator to be an administrator; when an integration
            // is configured, its AlterarClientes flag must also be true.
            var administrador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId).Administrador;
            if (Sessao.sessao.ConfiguracaoIntegracao is not null)
            {
                administrador &= Sessao.sessao.ConfiguracaoIntegracao.AlterarClientes;
            }
            return administrador;
        }

        protected override void ExcluirRegistro(Cliente cliente)
        {
            // Deletion only marks the record as Excluido and saves it, so the row remains in the
            // database.
            cliente.Excluido = true;
            cliente.Salvar();
        }

        private void TipoPessoaAlterado(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Company layout: shows the CNPJ lookup and company-only panels, then reattaches the
            // nome fantasia and state-registration rules kept in fields.
            if (_tipoPessoa.SelectedItemPosition == 0)
            {
                _buscarCnpj.Visibility = ViewStates.Visible;
                _labelRazaoSocial.Hint = Resources.GetString(Resource.String.Razao_Social);
                _painelNomeFantasia.Hint = Resources.GetString(Resource.String.Nome_Fantasia);
                _painelNomeFantasia.Visibility = ViewStates.Visible;
                _labelCnpj.Hint = Resources.GetString(Resource.String.CNPJ);
                _painelInscricaoEstadual.Visibility = ViewStates.Visible;
                _painelSuframa.Visibility = ViewStates.Visible;
                _tvAvisoClienteSuframa.Visibility = ViewStates.Visible;
                _tvAvisoClienteSuframa.Text = "Clientes com o campo SUFRAMA preenchido terão o IPI zerado em seus pedidos.";
                _painelRamoAtividade.Visibility = ViewStates.Visible;
                _painelAnoFundacao.Visibility = ViewStates.Visible;
                // Runs after the panels are made visible, so activity and year are hidden again
                // when the loaded customer has no values for them.
                OcultarCamposRemovidos();
                AdicionarCampoTextoValidacao(_nomeFantasia, _validacoesNomeFantasia);
                AdicionarCampoTextoValidacao(_inscricaoEstadual, _validacoesInscricaoEstadual);
            }
            else
            {
                // Individual layout: the nome fantasia rules are detached, since that field
                // becomes an optional nickname.
                RemoverCampoTextoValidacao(_nomeFantasia);
                _buscarCnpj.Visibility = ViewStates.Gone;
                _labelRazaoSocial.Hint = Resources.GetString(Resource.String.Nome);
                _painelNomeFantasia.Visibility = ViewStates.Visible;
                _painelNomeFantasia.Hint = Resources.GetString(Resource.String.Apelido);
                _labelCnpj.Hint = Resources.GetString(Resource.String.CPF);
                _tvAvisoClienteSuframa.Visibility = ViewStates.Gone;
                // Company-only values are cleared as well as hidden, so SalvarRegistro saves them
                // empty for an individual.
                _suframa.Text = string.Empty;
                _painelSuframa.Visibility = ViewStates.Gone;
                _ramoAtividade.Text = string.Empty;
                _painelRamoAtividade.Visibility = ViewStates.Gone;
                _anoFundacao.Text = string.Empty;
                _painelAnoFundacao.Visibility = ViewStates.Gone;
            }
        }

        private void OcultarCamposRemovidos()
        {
            // Hides the activity and year panels for customers without these values; a blank
            // activity or a null or 0 year counts as none.
            if (string.IsNullOrWhiteSpace(_cliente.RamoAtividade)) _painelRamoAtividade.Visibility = ViewStates.Gone;
            if (_cliente.AnoFundacao == null || _cliente.AnoFundacao == 0) _painelAnoFundacao.Visibility = ViewStates.Gone;
        }

        private void OnActivityResultListagemEnderecoEntrega(Intent intent, Result result)
        {
            // The result code is not checked; the customer is reread by ID after every return so
            // addresses edited on the other screen show here, and a null read keeps the current
            // record.
            var clienteAtualizado = MobileBD.bd.GetItem<Cliente>(registro.ID);
            if (clienteAtualizado is not null)
            {
                registro = clienteAtualizado;
                CarregarDados(registro);
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Only non-blank fields are stored, so the trailing empty field is not saved; OnResume
            // adds a fresh one when rebuilding.
            var emails = _emails.Where(x => !string.IsNullOrWhiteSpace(x.Text))
                .Select(x => x.Text);
            var telefones = _telefones.Where(x => !string.IsNullOrWhiteSpace(x.Text))
                .Select(x => x.Text);
            outState.PutStringArrayList(nomebundleEmails, emails.ToList());
            outState.PutStringArrayList(nomebundleTelefones, telefones.ToList());
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // Android calls this after OnStart and before OnResume, so the lists read here are
            // ready when OnResume rebuilds the fields.
            base.OnRestoreInstanceState(savedInstanceState);
            _emailsRestaurados = savedInstanceState.GetStringArrayList(nomebundleEmails);
            _telefonesRestaurados = savedInstanceState.GetStringArrayList(nomebundleTelefones);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs only when restored data exists, so a normal resume keeps the fields as they
            // are; clearing afterwards stops a later resume from rebuilding them again.
            if (_emailsRestaurados.Any())
            {
                RemoverValidacoesPorTipo(typeof(ValidacaoEmail));
                _painelEmails.Post(() => _painelEmails.RemoveAllViews());
                _emails.Clear();
                AdicionarCamposDeEmail(_emailsRestaurados);
                _emailsRestaurados.Clear();
            }

            if (_telefonesRestaurados.Any())
            {
                RemoverValidacoesPorTipo(typeof(ValidacaoTelefone));
                _painelTelefones.Post(() => _painelTelefones.RemoveAllViews());
                _telefones.Clear();
                AdicionarCamposDeTelefone(_telefonesRestaurados);
                _telefonesRestaurados.Clear();
            }
        }

        private void RemoverValidacoesPorTipo(Type tipoValidacao)
        {
            // Matching keys are copied into a list before removal, because removing entries from
            // the collection while enumerating it would fail.
            ValidacoesEditText.Where(x =>
                x.Value.Any(c => c.GetType() == tipoValidacao)).Select(x => x.Key).ToList().ForEach(x =>
            {
                ValidacoesEditText.Remove(x);
            });
        }

        private void AdicionarCamposDeEmail(IEnumerable<string> emails)
        {
            // Adds one field per stored email and then one blank field, so two emails produce
            // three fields.
            foreach (var email in emails)
            {
                AdicionarCampo(_painelEmails, _emails, Resource.String.email, TipoCampo.Email, email, true, 
                    ListaValidacaoCamposPadraoParaEmail.ToArray());
            }
            AdicionarCampo(_painelEmails, _emails, Resource.String.email, TipoCampo.Email, string.Empty, true, 
                ListaValidacaoCamposPadraoParaEmail.ToArray());
        }

        private void AdicionarCamposDeTelefone(IEnumerable<string> telefones)
        {
            foreach (var telefone in telefones)
            {
                // Same pattern for phones using the numeric field type: one field per number plus
                // a blank one at the end.
                AdicionarCampo(_painelTelefones, _telefones, Resource.String.telefone, TipoCampo.Numerico, telefone, true, 
                    ListaValidacaoCamposPadraoParaTelefone.ToArray());
            }

            AdicionarCampo(_painelTelefones, _telefones, Resource.String.telefone, TipoCampo.Numerico, string.Empty, true, 
                ListaValidacaoCamposPadraoParaTelefone.ToArray());
        }
    }
}
