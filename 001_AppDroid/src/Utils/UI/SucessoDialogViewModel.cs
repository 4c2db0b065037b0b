/*
 * Holds a success dialog's visibility, button text and message as LiveData. It offers typed Valor*
 * accessors and Observar* methods that wrap callbacks in LiveDataObserverFactory converters. The
 * fragment observes EhVisivel, so Esconder, reached from a positive-button click or a cancel, is
 * what dismisses the dialog. Apresentar drives SucessoDialogView to show one.
 */
using AndroidX.Lifecycle;
using Core.Infraestrutura.UI;

namespace App.Droid.Utils.UI;

public class SucessoDialogViewModel : ViewModel
{
    private readonly MutableLiveData _ehVisivel = new();
    private readonly MutableLiveData _textoDoBotao = new();
    private readonly MutableLiveData _textoDoSucesso = new();

    public SucessoDialogViewModel()
    {
        _ehVisivel.SetValue(false);
        _textoDoBotao.SetValue("Ok");
        _textoDoSucesso.SetValue("Sucesso!");
    }

    public SucessoDialogViewModel(bool ehVisivel, string textoDoSucesso)
    {
        _ehVisivel.SetValue(ehVisivel);
        _textoDoSucesso.SetValue(textoDoSucesso);
    }

    public LiveData EhVisivel => _ehVisivel;
    public LiveData TextoDoBotao => _textoDoBotao;
    public LiveData TextoDoSucesso => _textoDoSucesso;

    public string ValorDoTextoDoBotao
    {
        get => TextoDoBotao.Value!.ToString()!;
        set => _textoDoBotao.SetValue(value);
    }

    public bool ValorDoEhVisivel
    {
        get => Convert.ToBoolean(EhVisivel.Value);
        set => _ehVisivel.SetValue(value);
    }

    public string ValorDoTextoDoSucesso
    {
        get => TextoDoSucesso.Value!.ToString()!;
        set => _textoDoSucesso.SetValue(value);
    }

    /// <summary>
    /// Writes visibility before the texts. SetValue notifies active observers at once, so an
    /// EhVisivel observer runs before the new texts are in place.
    /// </summary>
    public void Atualizar(SucessoDialogViewState viewState)
    {
        _ehVisivel.SetValue(viewState.EhVisivel);
        _textoDoBotao.SetValue(viewState.TextoDoBotao);
        _textoDoSucesso.SetValue(viewState.TextoDoSucesso);
    }

    public void Apresentar()
    {
        ValorDoEhVisivel = true;
    }

    public void Esconder()
    {
        ValorDoEhVisivel = false;
    }

    /// <summary>
    /// Hiding through EhVisivel lets the fragment's observer call Dismiss.
    /// </summary>
    public void NotificarQueUsuarioClicouNoBotaoPositivo()
    {
        Esconder();
    }

    public void NotificarOnDialogDismissed()
    {
    }

    /// <summary>
    /// A cancel also sets EhVisivel to false, so the next true value shows a fresh dialog.
    /// </summary>
    public void NotificarOnDialogCancel()
    {
        Esconder();
    }

    /// <summary>
    /// Each call adds another observer, which LiveData removes when the owner is destroyed.
    /// </summary>
    public void ObservarEhVisivel(ILifecycleOwner lifecycleOwner, Action<bool> action)
    {
        _ehVisivel.Observe(lifecycleOwner,
            LiveDataObserverFactory.CreateBooleanObserver(action)
        );
    }

    public void ObservarTextoDoBotao(ILifecycleOwner lifecycleOwner, Action<string> action)
    {
        TextoDoBotao.Observe(lifecycleOwner,
            LiveDataObserverFactory.CreateStringObserver(action)
        );
    }
    
    public void ObservarTextoDoSucesso(ILifecycleOwner lifecycleOwner, Action<string> action)
    {
        TextoDoSucesso.Observe(lifecycleOwner,
            LiveDataObserverFactory.CreateStringObserver(action)
        );
    }
}
