/*
 * Shows a list of records of type T, loaded through a ListagemController, with text search, a
 * message that stands in for an empty list, optional infinite scrolling and a selection mode that
 * returns the chosen record's ID to the calling activity. OnCreate builds the controller, inflates
 * the subclass layout and starts the first load. The controller calls back into AtualizarListagem,
 * MostrarMascara and RemoverMascara. The scroll position is kept in two separate slots, one for
 * the plain listing and one for search results, so switching between search and listing can return
 * to where each was left. The search text, the last search and both scroll slots survive
 * recreation through the saved instance state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using App.Droid.Menu;
using Core.Clientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Java.Interop;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace App.Droid.Utils
{
    /// <summary>
    /// Declaring orientation and keyboard changes means Android does not recreate the activity on
    /// rotation; OnConfigurationChanged reloads the list instead.
    /// </summary>
    [Activity(
        Label = "Listagem",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    public abstract class ListagemActivity<T> : DrawerActivity, AbsListView.IOnScrollListener where T : class, IModel, new()
    {
        /// <summary>
        /// Extra key under which the chosen record's ID goes back to the caller in selection mode.
        /// </summary>
        private const string RegistroSelecionado = "RegistroSelecionado";

        protected ListagemController<T> _listagemController;
        private SearchView search;
        /// <summary>
        /// Starts null; TextoPesquisaAlterado treats null as "first callback" and only stores the
        /// query then, without loading.
        /// </summary>
        private string textoPesquisa;
        protected bool _selecionarRegistro;
        private bool _feedbackSelecao;
        private bool _pesquisandoAgora;
        /// <summary>
        /// Set when state was restored in OnCreate, so the next AtualizarListagem keeps the
        /// restored scroll slots instead of overwriting them; it is cleared after that one update.
        /// </summary>
        protected bool _recuperouEstado;
        private string _ultimaPesquisa = string.Empty;
        private View _viewInflater;
        private ConfigurationChangedReceiver _configurationChangedReceiver;
        /// <summary>
        /// Baseline for OnResume: the list reloads only when the model observer reports a change
        /// for T later than this.
        /// </summary>
        private DateTime _timestamp = DateTime.Now;
        /// <summary>
        /// Guards infinite scrolling so only one page load is requested at a time; it is reopened
        /// on a new search text or after a page actually arrived.
        /// </summary>
        private bool _podeCarregarMaisDados = true;

        /// <summary>
        /// Menu resource inflated in OnCreateOptionsMenu; subclasses may replace it before the menu
        /// is built.
        /// </summary>
        protected int toolbarIResourceID = Resource.Menu.activity_listagem_menu;

        /// <summary>
        /// Layout resource inflated in OnCreate; it must contain listViewLayoutPersonalizado and
        /// listView.
        /// </summary>
        protected abstract int BuscarLayout();

        /// <summary>
        /// Receives the inflated listViewLayoutPersonalizado LinearLayout before it is added to the
        /// frame.
        /// </summary>
        protected abstract void AdicionarLayoutDinamicamente(View v);

        /// <summary>
        /// Called on every successful update with the controller's current records; a
        /// ListagemAdapter&lt;T&gt; result can also highlight a newly added record.
        /// </summary>
        protected abstract BaseAdapter GerarAdapter(List<T> items);

        protected abstract void ItemSelecionado(T item);

        protected abstract void AdicionarRegistro();

        protected abstract void EditarRegistro();

        protected ListView _listView;
        protected AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherAdicionarRegistro;
        protected const int ADICIONAR_REGISTRO = 1;
        protected int _indexListagem, _topListagem;
        private int _indexPesquisa, _topPesquisa;
        /// <summary>
        /// ID returned from the add screen; zero means no new record to scroll to or highlight.
        /// </summary>
        private int _novoRegistroID;

        protected abstract ListagemController<T> CriarController();

        protected ListagemActivity() { }

        protected ListagemActivity(bool menuLateral) : base(menuLateral) { }

        protected ListagemActivity(ViewStates visibilidadeFloatButton) : base(visibilidadeFloatButton) { }

        protected ListagemActivity(bool menuLateral, ViewStates visibilidadeFloatButton) : base(menuLateral, visibilidadeFloatButton) { }

        /// <summary>
        /// Replaces the list with a centred message TextView in the same parent. The old mask is
        /// removed first so at most one exists. The message is given the mascaraMensagem ID so
        /// RemoverMascara can find it. Parents other than LinearLayout or RelativeLayout keep the
        /// TextView's default layout parameters. Nothing is shown if the list has no ViewGroup
        /// parent.
        /// </summary>
        public void MostrarMascara(string mensagem)
        {
            RemoverMascara();

            var parent = _listView.Parent as ViewGroup;
            if (parent != null)
            {
                _listView.Visibility = ViewStates.Gone;

                var mascaraMensagem = new TextView(this);
                mascaraMensagem.Id = Resource.Id.mascaraMensagem;
                if (parent is LinearLayout)
                {
                    mascaraMensagem.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                }
                else if (parent is RelativeLayout)
                {
                    mascaraMensagem.LayoutParameters = new RelativeLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
                }
                mascaraMensagem.Gravity = GravityFlags.Top | GravityFlags.CenterHorizontal;
                mascaraMensagem.SetPadding(0, 50, 0, 0);
                mascaraMensagem.SetTextSize(Android.Util.ComplexUnitType.Dip, 16);
                mascaraMensagem.Text = mensagem;
                try
                {
                    parent.AddView(mascaraMensagem);
                }
                catch (Exception e)
                {
                    DevLogGateway.LogarErro(e);
                }
            }
        }

        /// <summary>
        /// Looks the mask up from the inflated root view and makes the list visible again even when
        /// no mask was found.
        /// </summary>
        public void RemoverMascara()
        {
            var view = _viewInflater.FindViewById<TextView>(Resource.Id.mascaraMensagem);
            if (view != null)
            {
                var parent = view.Parent as ViewGroup;
                if (parent != null)
                {
                    parent.RemoveView(view);
                }
            }
            _listView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Stores the first visible position plus the pixel offset of its row's top edge, so
        /// SetSelectionFromTop can later restore a partly scrolled row exactly. An empty list
        /// stores offset 0.
        /// </summary>
        protected void GravarPosicaoScroll(bool pesquisando)
        {
            var view = _listView.GetChildAt(0);
            var firstVisiblePosition = _listView.FirstVisiblePosition;
            var top = view == null ? 0 : view.Top;
            if (pesquisando)
            {
                _indexPesquisa = firstVisiblePosition;
                _topPesquisa = top;
            }
            else
            {
                _indexListagem = firstVisiblePosition;
                _topListagem = top;
            }
        }

        /// <summary>
        /// Resets one slot to the top of the list, used when the stored position no longer fits the
        /// data shown.
        /// </summary>
        protected void AnularPosicaoScroll(bool pesquisando)
        {
            if (pesquisando)
            {
                _indexPesquisa = 0;
                _topPesquisa = 0;
            }
            else
            {
                _indexListagem = 0;
                _topListagem = 0;
            }
        }

        /// <summary>
        /// When a new record was just added, scrolling to it takes priority over the saved slot.
        /// </summary>
        protected void RestaurarPosicaoScroll(bool pesquisando)
        {
            if (_novoRegistroID == 0)
            {
                if (pesquisando)
                {
                    _listView.SetSelectionFromTop(_indexPesquisa, _topPesquisa);
                }
                else
                {
                    _listView.SetSelectionFromTop(_indexListagem, _topListagem);
                }
            }
            else
            {
                // FindIndex yields -1 when the record is not in the current list; only positions
                // above 0 move the list, so -1 and the first row leave it as is.
                var novoRegistroPosition = _listagemController.RegistrosAtuais.FindIndex(r => r.ID == _novoRegistroID);
                if (novoRegistroPosition > 0)
                {
                    _listView.SetSelection(novoRegistroPosition);
                }
                // Consumed here so the next refresh falls back to the saved scroll slots.
                _novoRegistroID = 0;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The controller is needed first because PermiteAdicionar decides the float button's
            // visibility, and that is assigned before base.OnCreate.
            _listagemController = CriarController();

            VisibilidadeFloatButton = _listagemController.PermiteAdicionar() 
                ? ViewStates.Visible 
                : ViewStates.Gone;

            base.OnCreate(savedInstanceState);

            LayoutInflater inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            _viewInflater = inflater.Inflate(BuscarLayout(), null);
            var layout = _viewInflater.FindViewById<LinearLayout>(Resource.Id.listViewLayoutPersonalizado);
            AdicionarLayoutDinamicamente(layout);
            var frameLayout = FindViewById<FrameLayout>(Resource.Id.frameLayout);
            frameLayout.AddView(layout);
            _listView = _viewInflater.FindViewById<ListView>(Resource.Id.listView);

            // Without a valid session the activity stops here: no scroll listener, click handler
            // or load is set up.
            if (!this.VerificarSessao())
                return;

            // Only subclasses marked IScrollInfinito get OnScroll callbacks and with them page
            // loading.
            if (this is IScrollInfinito)
            {
                _listView.SetOnScrollListener(this);
            }
            _feedbackSelecao = Intent.GetBooleanExtra("FeedbackSelecao", false);
            _selecionarRegistro = Intent.GetBooleanExtra("SelecionarRegistro", false);
            _listView.ItemClick += (sender, e) =>
            {
                ListViewItemClick(e);
            };

            // Restores search state and both scroll slots written by OnSaveInstanceState.
            if (savedInstanceState != null)
            {
                _indexPesquisa = savedInstanceState.GetInt("ScrollIndexPesquisa", 0);
                _topPesquisa = savedInstanceState.GetInt("ScrollTopPesquisa", 0);
                _indexListagem = savedInstanceState.GetInt("ScrollIndexListagem", 0);
                _topListagem = savedInstanceState.GetInt("ScrollTopListagem", 0);
                _pesquisandoAgora = savedInstanceState.GetBoolean("PesquisaAberta", false);
                if (_pesquisandoAgora && search != null)
                {
                    ThreadPool.QueueUserWorkItem(o => RunOnUiThread(() => TecladoUtils.MostrarTeclado(this, search)));
                }
                textoPesquisa = savedInstanceState.GetString("PesquisaAtual") ?? string.Empty;
                _ultimaPesquisa = savedInstanceState.GetString("UltimaPesquisa") ?? string.Empty;
                _recuperouEstado = true;
            }

            // The first load runs with the restored search text, or with null on a fresh start.
            RecarregarListagem();
        }

        /// <summary>
        /// Handles a tap on a row. The record is looked up by position in the controller's current
        /// list. The row's view holder ID must match that record, so a row that no longer matches
        /// the current data is ignored. In selection mode the record's ID goes back with Result.Ok
        /// and the activity finishes; otherwise the subclass handles the tap.
        /// </summary>
        protected virtual void ListViewItemClick(AdapterView.ItemClickEventArgs e)
        {
            try
            {
                var item = _listagemController.RegistrosAtuais[e.Position];
                var tag = (ListagemAdapterViewHolder)e.View.Tag;
                if (tag.ID == item.ID)
                {
                    if (_selecionarRegistro)
                    {
                        var returnIntent = new Intent(this, GetType());
                        returnIntent.PutExtra(RegistroSelecionado, item.ID);
                        SetResult(Result.Ok, returnIntent);
                        this.Finish();
                    }
                    else
                    {
                        ItemSelecionado(item);
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // A position past the end of the current records lands here; when the list is
                // empty it is reloaded.
                if (_listagemController.RegistrosAtuais.None())
                {
                    RecarregarListagem();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == ADICIONAR_REGISTRO)
            {
                OnActivityResultAdicionarRegistro(data, resultCode);
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Remembers the ID of the record created on the add screen, so the next AtualizarListagem
        /// highlights it and scrolls to it.
        /// </summary>
        protected void OnActivityResultAdicionarRegistro(Intent? intent, Result result)
        {
            if (intent != null)
            {
                _novoRegistroID = intent.GetIntExtra("RegistroID", 0);
            }
        }

        /// <summary>
        /// Reloads only when records of type T changed after the last known time. The cache is
        /// cleared first so the reload does not serve stale data.
        /// </summary>
        protected override void OnResume()
        {
            var timestampAtualizacao = Sessao.sessao.ModelObserver.ObterUltimaAlteracao(new T());
            if (timestampAtualizacao > _timestamp)
            {
                _timestamp = timestampAtualizacao;
                _listagemController.LimparCache();
                RecarregarListagem();
            }
            // Registration is guarded by a null check, so repeated resumes register the receiver
            // once; it is removed only in OnDestroy.
            RegistrarReceiverConfigurationChanged();
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            RemoverReceiverConfigurationChanged();
            base.OnDestroy();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Captures the live scroll position into the slot for the current mode before the
            // slots are written out.
            GravarPosicaoScroll(_pesquisandoAgora);
            if (outState != null)
            {
                outState.PutBoolean("PesquisaAberta", _pesquisandoAgora);
                outState.PutString("PesquisaAtual", textoPesquisa);
                outState.PutString("UltimaPesquisa", _ultimaPesquisa);
                outState.PutInt("ScrollIndexPesquisa", _indexPesquisa);
                outState.PutInt("ScrollTopPesquisa", _topPesquisa);
                outState.PutInt("ScrollIndexListagem", _indexListagem);
                outState.PutInt("ScrollTopListagem", _topListagem);
            }
            base.OnSaveInstanceState(outState);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            RecarregarListagem();
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// After normal dispatch, hides the keyboard for any touch that falls outside the search
        /// view. Any exception makes the event count as not handled instead of propagating.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            try
            {
                var retorno = base.DispatchTouchEvent(ev);

                if (search.IsIconfiedByDefault)
                {
                    if (!UtilsAndroid.IsPointInsideView(ev.RawX, ev.RawY, search))
                    {
                        TecladoUtils.SumirTeclado(this, search);
                    }
                }

                return retorno;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hides the edit action when the controller forbids editing, and routes every search text
        /// change to TextoPesquisaAlterado.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(toolbarIResourceID, menu);

            var itemEditar = menu.FindItem(Resource.Id.actionEditar);
            if (itemEditar != null && !_listagemController.PermiteEditar())
            {
                itemEditar.SetVisible(false);
            }
            var itemSearch = menu.FindItem(Resource.Id.action_search);
            if (itemSearch != null)
            {
                var searchView = AndroidX.Core.View.MenuItemCompat.GetActionView(itemSearch).JavaCast<SearchView>();
                searchView.QueryHint = "Pesquisar";
                searchView.QueryTextChange += (sender, e) => { e.Handled = TextoPesquisaAlterado(e.NewText); };
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.actionEditar:
                    // Checked again because the edit item may exist in the menu even when editing
                    // is not allowed.
                    if (_listagemController.PermiteEditar())
                    {
                        EditarRegistro();
                    }
                    break;
                default:
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void AcaoFloatActionButton()
        {
            AdicionarRegistro();
        }

        /// <summary>
        /// Registered as not exported, so only broadcasts from this app reach it.
        /// </summary>
        private void RegistrarReceiverConfigurationChanged()
        {
            if (_configurationChangedReceiver == null)
            {
                var intentFilter = new IntentFilter("ConfigurationChangedPrincipal");
                _configurationChangedReceiver = new ConfigurationChangedReceiver();
                ContextCompat.RegisterReceiver(this, _configurationChangedReceiver, intentFilter, ContextCompat.ReceiverNotExported);

            }
        }

        private void RemoverReceiverConfigurationChanged()
        {
            if (_configurationChangedReceiver != null)
            {
                UnregisterReceiver(_configurationChangedReceiver);
                _configurationChangedReceiver = null;
            }
        }

        /// <summary>
        /// Starts a load with the current search text and hands the controller the three callbacks
        /// it uses to deliver results or show and clear the empty message.
        /// </summary>
        public void RecarregarListagem()
        {
            var textoPesquisa = this.textoPesquisa;
            _listagemController.CarregarListagem(textoPesquisa, AtualizarListagem, MostrarMascara, RemoverMascara);
        }

        /// <summary>
        /// Applies a loaded result to the list. When the search box is now blank but the result is
        /// for a search, the result is stale; the list reloads only if the full record set is
        /// larger than what is shown. Otherwise non-empty results rebuild the adapter and restore
        /// the scroll slot for the new mode, and empty results show a message.
        /// </summary>
        protected void AtualizarListagem(IEnumerable<T> registros, string pesquisa)
        {
            RemoverMascara();
            if (string.IsNullOrWhiteSpace(textoPesquisa) && !string.IsNullOrWhiteSpace(pesquisa))
            {
                if (_listagemController.RegistrosCompletos.Count > _listagemController.RegistrosAtuais.Count)
                {
                    RecarregarListagem();
                }
            }
            else
            {
                if (_listagemController.RegistrosAtuais.Any())
                {
                    var oldPesquisandoAgora = _pesquisandoAgora;
                    var oldPesquisa = _ultimaPesquisa;
                    _pesquisandoAgora = !string.IsNullOrWhiteSpace(pesquisa);
                    _ultimaPesquisa = pesquisa;
                    // The search counts as changed only while a search is active and its text
                    // differs from the previous one.
                    var pesquisaMudou = _pesquisandoAgora && oldPesquisa != null && !oldPesquisa.Equals(pesquisa);
                    var stopSearching = oldPesquisandoAgora && !_pesquisandoAgora;

                    // The outgoing position is saved in the old mode's slot. Example: scrolled to
                    // row 40 of the listing, the user types "ab", so 40 is saved as the listing
                    // slot and the search slot is used next. Leaving the search zeroes the search
                    // slot, and a changed query also zeroes it, because old search offsets do not
                    // fit new results.
                    if (!_recuperouEstado)
                    {
                        GravarPosicaoScroll(oldPesquisandoAgora);
                        if (stopSearching)
                        {
                            AnularPosicaoScroll(true);
                        }
                        else if (oldPesquisandoAgora && pesquisaMudou)
                        {
                            AnularPosicaoScroll(_pesquisandoAgora);
                        }
                    }
                    _recuperouEstado = false;
                    // Fast scroll is turned off while the adapter is swapped and turned on again
                    // after.
                    _listView.FastScrollEnabled = false;

                    var adapter = GerarAdapter(_listagemController.RegistrosAtuais);
                    if (_novoRegistroID > 0 && adapter is ListagemAdapter<T>)
                    {
                        (adapter as ListagemAdapter<T>).DefinirHighlight(_novoRegistroID);
                    }
                    _listView.Adapter = adapter;

                    _listView.FastScrollEnabled = true;
                    // Resolve problemas de layout view não preenchida
                    var rect = new Android.Graphics.Rect();
                    // The hidden OnSizeChanged is called by reflection with the current drawing
                    // size as both the new and the old size, then a zero scroll follows.
                    _listView.GetDrawingRect(rect);
                    _listView.GetType().GetMethod(
                        "OnSizeChanged",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)
                        .Invoke(_listView, new object[] { rect.Width(), rect.Height(), rect.Width(), rect.Height() });
                    _listView.ScrollBy(0, 0);

                    RestaurarPosicaoScroll(_pesquisandoAgora);

                    _novoRegistroID = 0;
                    // Selection feedback applies to the first successful update only.
                    if (_feedbackSelecao)
                    {
                        _feedbackSelecao = false;
                    }
                }
                else
                {
                    // Empty results show a message that names the search text, or a plain "no
                    // records" message when there is no search.
                    if (!string.IsNullOrWhiteSpace(pesquisa))
                    {
                        MostrarMascara(string.Format(Resources.GetString(Resource.String.Nenhum_registro_encontrado_para_a_pesquisa_X), pesquisa));
                    }
                    else
                    {
                        MostrarMascara(Resources.GetString(Resource.String.Nao_achamos_registros));
                    }
                }
            }
        }

        /// <summary>
        /// Shows the count of currently loaded records in the list footer.
        /// </summary>
        public void AdicionarMensagemNoRodape()
        {
            var mensagem = string.Format(Resources.GetString(Resource.String.quantidade_registros), _listagemController.RegistrosAtuais.Count());
            UtilsAndroid.AdicionarMensagemNoRodape(this, _listView, mensagem);
        }

        /// <summary>
        /// Trims and stores the query. A non-blank query goes to the controller's search. A blank
        /// one resets the listing slot to the top and reloads the full list. Any new text reopens
        /// infinite scrolling. Returning true marks the event as handled.
        /// </summary>
        private bool TextoPesquisaAlterado(string query)
        {
            if (textoPesquisa == null)
            {
                textoPesquisa = query.Trim();
                return true;
            }
            _podeCarregarMaisDados = true;
            textoPesquisa = query.Trim();
            if (!string.IsNullOrWhiteSpace(textoPesquisa))
            {
                _listagemController.TextoPesquisaAlterado(textoPesquisa, AtualizarListagem, MostrarMascara, RemoverMascara);
            }
            else
            {
                AnularPosicaoScroll(false);
                RecarregarListagem();
            }

            return true;
        }

        /// <summary>
        /// Requests the next page once the last visible row is within 5 rows of the end. Example:
        /// first visible 90 and 8 visible gives 98; with 100 rows, 98 &gt; 95, so loading starts.
        /// Empty lists and loads already under way are ignored.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (!_podeCarregarMaisDados)
            {
                return;
            }
            if (totalItemCount == 0)
            {
                return;
            }
            var lastVisibleItemIndex = firstVisibleItem + visibleItemCount;
            var nearEnd = 5;
            if (lastVisibleItemIndex <= totalItemCount - nearEnd)
            {
                return;
            }
            _podeCarregarMaisDados = false;
            CarregarMaisDados();
        }

        public void OnScrollStateChanged(AbsListView view, [Android.Runtime.GeneratedEnum] ScrollState scrollState)
        {
        }
        
        /// <summary>
        /// Paging works only when the list holds Cliente records under a ListagemClientesController
        /// and a next page was found. If not, _podeCarregarMaisDados stays false until the search
        /// text changes.
        /// </summary>
        private void CarregarMaisDados()
        {
            if (_listagemController.RegistrosAtuais.LastOrDefault() is Cliente cliente && 
                _listagemController is ListagemClientesController clientesListagemController &&
                clientesListagemController.BuscarProximaPagina(textoPesquisa, cliente))
            {
                _podeCarregarMaisDados = true;
                AtualizarListagem(_listagemController.RegistrosAtuais, textoPesquisa);
            }
        }
    }
}
