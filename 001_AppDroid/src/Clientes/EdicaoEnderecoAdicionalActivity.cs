using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Utils;
using Core.Colaboradores;
using Core.Contatos;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;

namespace App.Droid.Clientes
{
    /// <summary>
    /// Creates or edits one additional (delivery) address of a customer. Callers pass the customer
    /// in "clienteId" and, to edit, the address in "EnderecoSelecionadoId"; without it a new address
    /// is created. The fields follow the main address of the customer edit screen.
    /// </summary>
    [Activity(Label = "Endereço adicional", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation)]
    public class EdicaoEnderecoAdicionalActivity : EdicaoActivity<EnderecoAdicional>
    {
        private const string ChaveClienteId = "clienteId";
        private const string ChaveEnderecoSelecionadoId = "EnderecoSelecionadoId";

        private EditText _endereco;
        private EditText _numero;
        private EditText _complemento;
        private EditText _cep;
        private EditText _bairro;
        private EditText _cidade;
        private Spinner _estado;

        protected override void OnCreate(Bundle bundle)
        {
            // EdicaoActivity loads the record named by its RegistroID extra.
            if (!Intent.HasExtra(ChaveParametroRegistroId))
                Intent.PutExtra(ChaveParametroRegistroId, Intent.GetIntExtra(ChaveEnderecoSelecionadoId, 0));

            base.OnCreate(bundle);
        }

        protected override int BuscarLayout() => Resource.Layout.activity_edicao_endereco_adicional;

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_edicao, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        protected override void ConfigurarCampos()
        {
            Title = Intent.GetIntExtra(ChaveParametroRegistroId, 0) > 0 ? "Edição de Endereço" : "Novo Endereço";

            _endereco = FindViewById<EditText>(Resource.Id.inputEnderecoAdicional);
            CampoTexto(_endereco, new ValidacaoTexto() { TamanhoMaximo = 100 });

            _numero = FindViewById<EditText>(Resource.Id.inputNumeroEnderecoAdicional);
            CampoTexto(_numero, new ValidacaoTexto() { TamanhoMaximo = 100 });

            _complemento = FindViewById<EditText>(Resource.Id.inputComplementoEnderecoAdicional);
            CampoTexto(_complemento, new ValidacaoTexto() { TamanhoMaximo = 50 });

            _cep = FindViewById<EditText>(Resource.Id.inputCepEnderecoAdicional);
            CampoNumerico(_cep, new ValidacaoCEP());

            _bairro = FindViewById<EditText>(Resource.Id.inputBairroEnderecoAdicional);
            CampoTexto(_bairro, new ValidacaoTexto() { TamanhoMaximo = 30 });

            _cidade = FindViewById<EditText>(Resource.Id.inputCidadeEnderecoAdicional);
            CampoTexto(_cidade, new ValidacaoTexto() { TamanhoMaximo = 50 });

            // Positions follow Formatacao.estados, so IndexEstado and SiglaEstado map them.
            _estado = FindViewById<Spinner>(Resource.Id.inputEstadoEnderecoAdicional);
            _estado.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem,
                Formatacao.estados.Select(estado => estado.Value).ToArray());
        }

        protected override void CarregarDados(EnderecoAdicional endereco)
        {
            _endereco.Text = endereco.Endereco;
            _numero.Text = endereco.Numero;
            _complemento.Text = endereco.Complemento;
            _cep.Text = endereco.Cep;
            _bairro.Text = endereco.Bairro;
            _cidade.Text = endereco.Cidade;
            _estado.SetSelection(Formatacao.IndexEstado(endereco.Estado));
        }

        /// <summary>
        /// A new address belongs to the customer from the intent; an edited one keeps its customer.
        /// </summary>
        protected override void SalvarRegistro(EnderecoAdicional endereco)
        {
            if (endereco.ClienteID == 0)
                endereco.ClienteID = Intent.GetIntExtra(ChaveClienteId, 0);
            endereco.Endereco = _endereco.Text.Trim();
            endereco.Numero = _numero.Text.Trim();
            endereco.Complemento = _complemento.Text.Trim();
            endereco.Cep = Formatar.SomenteNumeros(_cep.Text);
            endereco.Bairro = _bairro.Text.Trim();
            endereco.Cidade = _cidade.Text.Trim();
            endereco.Estado = Formatacao.SiglaEstado(_estado.SelectedItemPosition);

            endereco.Salvar();
        }

        /// <summary>
        /// Same rule as the customer's contacts: only administrators, and with an integration
        /// configuration only when it allows changing customers.
        /// </summary>
        protected override bool PermiteExcluir(EnderecoAdicional registro) => EdicaoContato.ColaboradorPodeExcluir();

        /// <summary>
        /// Soft delete, as for the customer's contacts: the address is only flagged as Excluido.
        /// </summary>
        protected override void ExcluirRegistro(EnderecoAdicional registro)
        {
            registro.Excluido = true;
            registro.Salvar();
        }
    }
}
