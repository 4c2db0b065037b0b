/*
 * Provides the reports and commissions screen: a drawer activity that lists four report entries in
 * a sectioned RecyclerView. OnCreate places the body into the drawer's content frame, checks the
 * session, builds the RelatorioItem list and wraps a RelatorioAdapter in the sectioned adapter.
 * Tapping the first entry starts IndicadoresOnlineActivity. Tapping any other entry builds a URL
 * from the logged company's slug plus the item's Endpoint through ObterUrlDaAplicacao and opens
 * it. The buttonWebApp button opens the company's root URL the same way. In both cases,
 * ActivityNotFoundException from StartActivity is logged.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using AndroidX.RecyclerView.Widget;
using App.Droid.Menu;
using System.Collections.Generic;
using Android.Views;
using System.Linq;
using App.Droid.Utils;
using System;
using App.Droid.Indicadores;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Requisicoes;

namespace App.Droid.Relatorio
{
    /// <summary>
    /// Declaring orientation and keyboard-hidden changes means Android does not recreate the
    /// activity for them, so OnCreate is not rerun on rotation.
    /// </summary>
    [Activity(Label = "Relatórios e Comissões",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class Relatorios : DrawerActivity
    {
        private RecyclerView _relatorioRecyclerView;
        private View _viewInflater;
        private RelatorioeComissoesSectionedGridRecyclerViewAdapter _adapter;

        public Relatorios() : base(ViewStates.Gone)
        {
        }

        public static void Apresentar(Context context)
        {
            // Returns without starting anything when the caller is itself a Relatorios, so opening
            // the screen from inside it does not stack a second copy.
            if (typeof(Relatorios).IsEquivalentTo(context.GetType())) return;

            var intent = new Intent(context, typeof(Relatorios));
            
            intent.AddFlags(ActivityFlags.NoAnimation);
            context.StartActivity(intent);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            _viewInflater = layoutInflater.Inflate(Resource.Layout.relatorios, null);

            var corpoRelatorios = _viewInflater.FindViewById<LinearLayout>(Resource.Id.relatoriosBody);

            var drawerContentFrameLayout = FindViewById<FrameLayout>(Resource.Id.drawerContent);
            // The body is attached before the session check, so it is in the hierarchy even when
            // setup stops early. The activity-level FindViewById calls below can only find
            // relatorioRecyclerView and buttonWebApp because of this attachment.
            drawerContentFrameLayout.AddView(corpoRelatorios);

            // When VerificarSessao returns false, setup ends here and no adapter or click handler
            // is attached.
            if (!this.VerificarSessao()) return;

            _relatorioRecyclerView = FindViewById<RecyclerView>(Resource.Id.relatorioRecyclerView);
            var layoutManager = new LinearLayoutManager(this);
            _relatorioRecyclerView.SetLayoutManager(layoutManager);
            _relatorioRecyclerView.HasFixedSize = true;

            // Order matters: the adapter treats position 0 as the in-app indicators entry, which
            // is why that item has no Endpoint.
            var itensRelatorio = new List<RelatorioItem>
            {
                new RelatorioItem
                {
                    IconeItem = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_indicadores_get_app, null),
                    NomeItem = "Indicadores"
                },
                new RelatorioItem
                {
                    IconeItem = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_pdf_blue, null),
                    NomeItem = "Relatório de vendas",
                    Endpoint = "/relatorios/vendas/"
                },
                new RelatorioItem
                {
                    IconeItem = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_indicadores_sysonline, null),
                    NomeItem = "Produtos mais vendidos",
                    Endpoint = "/indicadores/produtos-mais-vendidos/"
                },
                new RelatorioItem
                {
                    IconeItem = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_comissoes_blue, null),
                    NomeItem = "Comissões",
                    Endpoint = "/comissoes"
                }
            };

            _adapter = new RelatorioeComissoesSectionedGridRecyclerViewAdapter(this, _relatorioRecyclerView, new RelatorioAdapter(this, itensRelatorio));
            _adapter.SetSections(new Section[]
            {
                new Section(0, 0, "Disponível no aplicativo", "", ""),
                new Section(1, 0, "Disponíveis somente no sistema online", "", "")
            });

            _relatorioRecyclerView.SetAdapter(_adapter);

            var btnAbrirSistemaOnline = FindViewById<Button>(Resource.Id.buttonWebApp);
            btnAbrirSistemaOnline.Click += AbrirSistemaOnline;
        }

        private async void AbrirSistemaOnline(object sender, EventArgs e)
        {
            // Example: a company slug of loja gives the path /loja/.
            var url = await ObterUrlDaAplicacao.ExecutarAsync($"/{Sessao.sessao.EmpresaLogada.Slug}/");
            var intent = UtilsAndroid.CriarAberturaUrl(url);

            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }
    }

    /// <summary>
    /// Endpoint stays null for the in-app indicators entry; the adapter reads it only for positions
    /// other than 0.
    /// </summary>
    public class RelatorioItem
    {
        public string NomeItem;
        public Drawable IconeItem;
        public string Endpoint;
    }

    /// <summary>
    /// Only supplies this screen's section-header layout to the shared sectioned adapter. The
    /// remaining arguments are passed through as given.
    /// </summary>
    public class RelatorioeComissoesSectionedGridRecyclerViewAdapter : SectionedGridRecyclerViewAdapter
    {
        public RelatorioeComissoesSectionedGridRecyclerViewAdapter(Context context, RecyclerView recyclerView,
            RecyclerView.Adapter baseAdapter) : base(context, Resource.Layout.section_container_relatorios_comissoes, recyclerView, baseAdapter, 0)
        {
        }
    }

    public class RelatorioAdapter : RecyclerView.Adapter
    {
        readonly private Context _context;
        readonly private List<RelatorioItem> _itensRelatorio;

        /// <summary>
        /// Counts report entries only; headers are added by the wrapping sectioned adapter.
        /// </summary>
        public override int ItemCount => _itensRelatorio.Count;

        public RelatorioAdapter(Context context, List<RelatorioItem> itensRelatorio)
        {
            _context = context;
            _itensRelatorio = itensRelatorio;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var holder_ = (RelatorioViewHolder) holder;
            holder_.NomeItem.Text = _itensRelatorio.ElementAt(position).NomeItem;
            holder_.IconeItem.SetImageDrawable(_itensRelatorio.ElementAt(position).IconeItem);

            // The handler from the previous bind is removed before the new one is added.
            holder_.ItemView.Tag = position;
            if (holder_.Clique != null) holder_.ItemView.Click -= holder_.Clique;
            // The lambda captures position at bind time. Because every rebind swaps in a fresh
            // handler, the captured value matches the row the holder currently shows.
            holder_.Clique = async (sender, args) => {
                if (position == 0)
                {
                    _context.StartActivity(new Intent(_context, typeof(IndicadoresOnlineActivity)));
                }
                else
                {
                    // Example: slug loja and Endpoint /comissoes give the path /loja/comissoes.
                    // Endpoints ending in a slash keep it, as in /loja/relatorios/vendas/.
                    var url = await ObterUrlDaAplicacao.ExecutarAsync($"/{Sessao.sessao.EmpresaLogada.Slug}{_itensRelatorio.ElementAt(position).Endpoint}");
                    var intent = UtilsAndroid.CriarAberturaUrl(url);

                    try
                    {
                        _context.StartActivity(intent);
                    }
                    catch (ActivityNotFoundException ex)
                    {
                        DevLogGateway.LogarErro(ex);
                    }
                }

            };
            holder_.ItemView.Click += holder_.Clique;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // Inflates against parent so the row gets its layout params, with attachToRoot false
            // because RecyclerView attaches the view itself.
            var v = inflater.Inflate(Resource.Layout.relatorios_row_item, parent, false);

            var vh = new RelatorioViewHolder(v);
            return vh;
        }
    }

    public class RelatorioViewHolder : RecyclerView.ViewHolder
    {
        public readonly TextView NomeItem;
        public readonly AndroidX.AppCompat.Widget.AppCompatImageView IconeItem;
        /// <summary>
        /// The handler from the latest bind, kept so the next bind can unsubscribe it. It is null
        /// until the first bind.
        /// </summary>
        internal EventHandler Clique;

        public RelatorioViewHolder(View view) : base(view)
        {
            NomeItem = view.FindViewById<TextView>(Resource.Id.nomeItemRelatorio);
            IconeItem = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatImageView>(Resource.Id.iconeItemRelatorio);
        }
    }
}
