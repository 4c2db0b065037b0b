/*
 * Turns an AppCompatAutoCompleteTextView into a select box backed by a SelectViewModel. The
 * constructor builds the adapter from the view model's items and wires item clicks and
 * single-suggestion matching. It also restores the selected text on focus loss and hooks up the
 * clear button. Activating Lifecycle then subscribes to the view model's item events, which keep
 * the text and adapter in sync. Replacing the view model or changing activation disposes those
 * subscriptions and re-creates them. The non-generic subclass builds one from a layout template
 * with a name label.
 */
using System;
using System.Linq;
using App.Droid.Extensions;
using App.Droid.Utils;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using ReactiveUI;
using Xamarin.Essentials;
using System.Reactive.Disposables;
using View = Android.Views.View;

namespace App.Droid.Views;
public class SelectView : SelectView<SelectViewModel>
{
    public SelectView(SelectViewModel listaViewModel, AppCompatAutoCompleteTextView view, Context context, Action<int, string> actionSelecionarRow = null) : base(listaViewModel, view, context, actionSelecionarRow)
    {
    }

    public static SelectView FromLayoutTemplate(string nome, ViewGroup root)
    {
        var textNome = root.FindViewById<TextView>(Resource.Id.textNome);
        textNome.Text = nome;
        var autoComplete = root.FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.textPlanoPagamento);

        // Creates a fresh view model labelled with the same name, with false as its second
        // argument.
        var viewModel = new SelectViewModel(nome, false);

        return new SelectView(viewModel, autoComplete, autoComplete.Context);
    }
}
public class SelectView<TViewModel>
    where TViewModel : SelectViewModel
{
    private readonly Context _context;
    public event EventHandler<View.FocusChangeEventArgs> FocusChange;
    /// <summary>
    /// Holds the current view model event subscriptions; disposing it detaches every handler
    /// attached by BindDosEventosDaViewModelDeModoLegado.
    /// </summary>
    private IDisposable _dataBindings;

    public LifecycleViewModel Lifecycle { get; } = new();
    private TViewModel _viewModel;
    protected TViewModel ViewModel
    {
        get => _viewModel;
        // Every assignment re-runs the binding, so switching view models also moves the event
        // subscriptions.
        set
        {
            _viewModel = value;
            AtualizarDataBinding();
        }
    }

    protected Action<int, string> ActionSelecionarRow { get; }
    protected AppCompatAutoCompleteTextView View { get; }
    private ArrayAdapter<SelectItemViewModel> Adapter => (ArrayAdapter<SelectItemViewModel>) View.Adapter;
    private AutoCompleteTextViewMostrarSugestoes _mostrarSugestoesAoInteragir;

    public SelectView(TViewModel listaViewModel,
        AppCompatAutoCompleteTextView view,
        Context context,
        Action<int, string> actionSelecionarRow = null)
    {
        View = view;
        // Assigned before InicializarAutoComplete because CriarAdapter reads ViewModel.Itens;
        // _context is also set before that call because MostrarSugestoesAoInteragir uses it.
        ViewModel = listaViewModel;
        _context = context;
        ActionSelecionarRow = actionSelecionarRow;
        InicializarAutoComplete();

        // WhenAnyValue also emits the current value on subscription, so binding is refreshed now
        // and on every activation change; Activate below lets AtualizarDataBinding get past its
        // IsActivated check.
        Lifecycle.WhenAnyValue(x => x.IsActivated)
            .Subscribe(_ => AtualizarDataBinding());

        Lifecycle.Activate();
    }

    private void AtualizarDataBinding()
    {
        // Old subscriptions are always dropped first, so deactivation or a null view model leaves
        // no handlers attached.
        _dataBindings?.Dispose();

        if (ViewModel == null)
            return;

        if (!Lifecycle.IsActivated)
            return;

        _dataBindings = new CompositeDisposable
        {
            BindDosEventosDaViewModelDeModoLegado()
        };
    }
    private IDisposable BindDosEventosDaViewModelDeModoLegado()
    {
        var viewModel = _viewModel;

        // Removing before adding keeps each handler attached once even if binding runs repeatedly
        // for the same view model.
        viewModel.ItemSelecionado -= ViewModelOnItemSelecionado;
        viewModel.ItemSelecionado += ViewModelOnItemSelecionado;

        viewModel.ItemAdicionado -= ViewModelOnItemAdicionado;
        viewModel.ItemAdicionado += ViewModelOnItemAdicionado;

        viewModel.RemovendoItem -= ViewModelOnRemovendoItem;
        viewModel.RemovendoItem += ViewModelOnRemovendoItem;

        // The closure captures the local viewModel, so disposal unsubscribes from the instance
        // that was subscribed even after ViewModel has changed.
        return Disposable.Create(() =>
        {
            if (viewModel == null)
                return;

            viewModel.ItemSelecionado -= ViewModelOnItemSelecionado;
            viewModel.ItemAdicionado -= ViewModelOnItemAdicionado;
            viewModel.RemovendoItem -= ViewModelOnRemovendoItem;
        });
    }

    public void AtribuirViewModel(TViewModel viewModel)
    {
        ViewModel = viewModel;
        // The adapter holds a copied list of items, so a new view model needs a new adapter before
        // its selected text is shown.
        var adapter = CriarAdapter();
        View.Adapter = adapter;
        AtribuirTexto();
    }

    private void InicializarAutoComplete()
    {
        var adapter = CriarAdapter();
        // Suggestions appear after one typed character.
        View.Threshold = 1;

        _mostrarSugestoesAoInteragir = View.MostrarSugestoesAoInteragir(_context);

        // Posted to the main thread, so the adapter may not be attached yet when the constructor
        // returns.
        MainThread.BeginInvokeOnMainThread(() => { View.Adapter = adapter; });

        View.ItemClick += ViewOnItemClickSelecionarItemNaViewModel;
        // When the typed text matches the only remaining suggestion under
        // StringInsensivelESemAcentos.Compare, that item is selected in the view model without a
        // click.
        View.NotificarQuandoTextoDigitadoForIgualASugestaoUnica((val1,val2) => StringInsensivelESemAcentos.Compare(val1,val2))
            .Subscribe(SelecionarItemNaViewModelSeTiverUmaUnicaSugestaoQueBateComOTextoDigitado);

        View.FocusChange += ViewOnFocusChangeAtribuirAViewTextoDaViewModel;
        // Clearing empties only the text; the view model selection is left as it was.
        View.ConfigurarBotaoDeLimpar(() => { AtribuirTexto(string.Empty); });
    }

    private ArrayAdapterFuncional<SelectItemViewModel> CriarAdapter()
    {
        // ToList copies the item references; later additions and removals reach the adapter
        // through the view model events handled below.
        return new ArrayAdapterFuncional<SelectItemViewModel>(View.Context, ViewModel.Itens.ToList())
        {
            IsEnabledDelegate = DefinirSeOItemEstaHabilitadoPelaPosicao,
            GetViewDelegate = DefinirLayoutDoItem
        };
    }

    private SelectItemViewModel ObterItemPelaPosicao(int posicao) => Adapter.GetItem(posicao);
    /// <summary>
    /// Items whose Habilitado is false are reported as disabled, so the list will not let them be
    /// clicked.
    /// </summary>
    private bool DefinirSeOItemEstaHabilitadoPelaPosicao(int posicao) => ObterItemPelaPosicao(posicao).Habilitado;

    /// <summary>
    /// Styles the row that convertView already holds: enabled items in black, disabled ones in
    /// gray; if the Text1 lookup fails the row is returned unstyled.
    /// </summary>
    private View DefinirLayoutDoItem(int position, View convertView, ViewGroup parent)
    {
        TextView textView = null;
        try
        {
            textView = SelectDialogItemMaterialView.ObterTextView(convertView);
        }
        catch (Exception e)
        {
            DevLogGateway.LogarErro(e);
            return convertView;
        }

        textView.SetTextColor(DefinirSeOItemEstaHabilitadoPelaPosicao(position) ? Android.Graphics.Color.Black : Android.Graphics.Color.Gray);
        return convertView;
    }

    private void ViewOnItemClickSelecionarItemNaViewModel(object sender, AdapterView.ItemClickEventArgs e)
    {
        var item = e.GetItem().Cast<SelectItemViewModel>();

        // Clicks on items whose ID the view model no longer knows are ignored.
        if(ViewModel.ObterPorIdOuDefault(item.Id) == null)
            return;

        ViewModel.SelecionarItem(item);

        // The optional callback gets the ID and text only after the view model has recorded the
        // selection.
        ActionSelecionarRow?.Invoke(item.Id, item.Texto);
    }

    private void ViewOnFocusChangeAtribuirAViewTextoDaViewModel(object sender, View.FocusChangeEventArgs e)
    {
        // Losing focus throws away any partial typing and shows the selected item's text again;
        // the event is forwarded on both gain and loss.
        if (!e.HasFocus)
            AtribuirTexto();
        
        FocusChange?.Invoke(this,e);
    }

    private void SelecionarItemNaViewModelSeTiverUmaUnicaSugestaoQueBateComOTextoDigitado(Java.Lang.Object itemSugeridoUnico)
    {
        ViewModel.SelecionarItem(itemSugeridoUnico.Cast<SelectItemViewModel>());
    }

    public void AtribuirTexto()
    {
        AtribuirTexto(ViewModel.Selecionado.Texto);
    }

    private void AtribuirTexto(string valor)
    {
        // SetText with false skips filtering; the wrapper keeps the text change from opening the
        // suggestion list.
        _mostrarSugestoesAoInteragir.ExecutarSemMostrarSugestoes(() => MainThread.BeginInvokeOnMainThread(() => View.SetText(valor, false)));
    }

    public void Reiniciar()
    {
        // Resets the view model first, then shows its selected text.
        ViewModel.Reiniciar();
        AtribuirTexto();
    }

    public void LimparTexto() => AtribuirTexto(string.Empty);

    private void ViewModelOnItemSelecionado(object sender, ItemEventArgs e)
    {
        AtribuirTexto();
    }
    private void ViewModelOnItemAdicionado(object sender, ItemEventArgs e)
    {
        // Items the view model cannot find by ID are ignored. Otherwise the item is added and the
        // list is re-filtered with an empty string, so the full list shows again.
        var itemAdicionado = ViewModel.ObterPorIdOuDefault(e.ItemId);
        if (itemAdicionado == null)
            return;

        Adapter.Add(itemAdicionado);
        Adapter.NotifyDataSetChanged();
        Adapter.Filter.InvokeFilter(string.Empty, View);
    }
    private void ViewModelOnRemovendoItem(object sender, ItemEventArgs e)
    {
        // The lookup must still find the item, so this handler relies on the event being raised
        // while the item is still in the view model.
        var itemRemovido = ViewModel.ObterPorIdOuDefault(e.ItemId);
        if (itemRemovido == null)
            return;

        Adapter.Remove(itemRemovido);
        Adapter.NotifyDataSetChanged();
        Adapter.Filter.InvokeFilter(string.Empty, View);
    }
}
