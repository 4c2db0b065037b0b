/*
 * Lists a customer's delivery addresses so one can be chosen, and offers a way to add a new one.
 * The activity reads the parent-activity tag, the current address id and the customer id from the
 * starting Intent's extras. OnCreate sets up the toolbar and the floating button. OnResume reloads
 * the customer from the local database and rebuilds the list each time, so addresses created in
 * the edit screen show up on return. The adapter for the address rows is wrapped in a sectioned
 * adapter whose headers depend on which activity opened this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using Core.Clientes;
using Core.Contatos;
using Core.Infraestrutura.Database;
using Core.Pedidos;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Droid.Pedidos {
    [Activity(Label = "Endereço de Entrega")]
    public class ListagemEnderecoDeEntregaActivity : AppCompatActivity
    {
        /// <summary>
        /// Public key under which a selected address id is exchanged through Intent extras.
        /// </summary>
        public const string EnderecoSelecionadoId = "EnderecoSelecionadoId";

        private EnderecoAdicionalSectionedGridRecyclerViewAdapter _enderecoAdicionalSectionedGridRecyclerView;
        private Cliente _clientePedido;
        private EnderecoDeEntregaAdapter _enderecoAdicionalAdapter;
        private RecyclerView _recyclerView;
        private string _activityPai;
        private Bundle _bundle;
        private int _enderecoEntregaId;
        private FloatingActionButtonController _floatActionButtonController;

        /// <summary>
        /// Once a customer has this many additional addresses, the floating add button is swapped
        /// for the inline text button.
        /// </summary>
        private const int LimiteCadastro = 20;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_listagem_endereco_de_entrega);

            var toolBar = FindViewById<Toolbar>(Resource.Id.toolbar_generica);
            if (toolBar != null)
            {
                SetSupportActionBar(toolBar);
                toolBar.Title = Resources.GetString(Resource.String.EnderecosAdicionais);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_grey);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            _bundle = Intent.Extras;

            // With no extras the activity skips the rest of its setup. The floating button
            // controller is then never created, and ConfigurarListagem returns early for the same
            // reason.
            if (_bundle == null) return;

            _activityPai = _bundle.GetString("activityPai");

            _enderecoEntregaId = _bundle.GetInt("enderecoEntregaId");

            _floatActionButtonController = new FloatingActionButtonController(this);
            // The floating button reuses the click handler with null sender and args, because the
            // handler ignores both.
            _floatActionButtonController.Configurar(() => BotaoCriarEnderecoClicado(null, null));
        }

        private void ConfigurarListagem()
        {
            if (_bundle == null) return;

            // The customer is re-read from the database on every OnResume, not cached from the
            // first load.
            _clientePedido = MobileBD.bd.GetItem<Cliente>(_bundle.GetInt("clienteId"));

            // The empty-list label shows when the customer is missing or has no additional
            // addresses.
            FindViewById<TextView>(Resource.Id.tvEmptyListingLabel).Visibility = (_clientePedido != null && _clientePedido.EnderecosAdicionais
                    .Any()) ? ViewStates.Gone : ViewStates.Visible;

            if (_clientePedido != null)
            {
                ConfigurarRecyclerView(_enderecoEntregaId);
            }
        }

        private void ConfigurarRecyclerView(int enderecoEntregaId)
        {
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.enderecosAdicionaisList);
            _recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            // The current address id and parent tag go to the row adapter. The sectioned adapter
            // then wraps it to add the headers.
            _enderecoAdicionalAdapter = new EnderecoDeEntregaAdapter(this, _clientePedido, enderecoEntregaId, _activityPai);
            _enderecoAdicionalSectionedGridRecyclerView = new EnderecoAdicionalSectionedGridRecyclerViewAdapter(this, _recyclerView, _enderecoAdicionalAdapter);

            // Sections are set before SetAdapter, so the first layout pass already includes the
            // headers.
            ConfigurarSecoes(_activityPai);

            _recyclerView.SetAdapter(_enderecoAdicionalSectionedGridRecyclerView);

            var btnCriarNovoEndereco = FindViewById<TextView>(Resource.Id.btCriarNovoEndereco);

            // Example: with 19 addresses the floating button shows and the text button is hidden.
            // With 20 or more, the text button shows instead.
            if (_clientePedido?.EnderecosAdicionais.Count() < LimiteCadastro)
            {
                btnCriarNovoEndereco.Visibility = ViewStates.Gone;
                _floatActionButtonController.Configurar(ViewStates.Visible);
            }
            else
            {
                _floatActionButtonController.Configurar(ViewStates.Gone);
                btnCriarNovoEndereco.Visibility = ViewStates.Visible;
            }
        }

        private void BotaoCriarEnderecoClicado(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(Clientes.EdicaoEnderecoAdicionalActivity));
            var mBundle = new Bundle();
            // The id falls back to 0 when no customer has been loaded.
            mBundle.PutInt("clienteId", _clientePedido?.ID ?? 0);
            intent.PutExtras(mBundle);
            StartActivity(intent);
        }

        protected override void OnResume()
        {
            base.OnResume();

            ConfigurarListagem();
        }

        private void ConfigurarSecoes(string activityPai)
        {
            var sections = new List<Section>();
            // When opened from "EdicaoPedido", two sections are registered, for the main address
            // and the additional ones. Any other parent gets only the additional-addresses
            // section.
            if (activityPai.Equals("EdicaoPedido"))
            {
                sections.Add(new Section(1, 0, "Endereços adicionais", "", ""));
                sections.Add(new Section(0, 0, "Endereço principal", "", ""));
            }
            else
            {
                sections.Add(new Section(0, 0, "Endereços adicionais", "", ""));
            }

            _enderecoAdicionalSectionedGridRecyclerView.SetSections(sections.ToArray());
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Finish closes the screen on the toolbar's up arrow. The base method is still
                    // called afterwards.
                    this.Finish();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }
    }

    /// <summary>
    /// Adds section headers, inflated from section_grid_endereco_adicional, around the wrapped
    /// address adapter.
    /// </summary>
    public class EnderecoAdicionalSectionedGridRecyclerViewAdapter : SectionedGridRecyclerViewAdapter
    {
        public EnderecoAdicionalSectionedGridRecyclerViewAdapter(Context context, RecyclerView recyclerView, RecyclerView.Adapter baseAdapter) :
           base(context, Resource.Layout.section_grid_endereco_adicional, recyclerView, baseAdapter, 0)
        {
        }
    }
}
