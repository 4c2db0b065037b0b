/*
 * Shows a dialog with a transparent window background, a title, a message and either buttons or an
 * indeterminate progress bar. ExibirNotificacao creates the dialog, stores its
 * NotificationConfigBody, keeps the dialog in the static DialogDeMensagem and calls Show. OnCreate
 * then inflates the layout and applies the stored body. Button clicks pass DialogDeMensagem to
 * each ButtonConfig.OnClick, and EncerrarNotificacao dismisses that same stored dialog. Up to two
 * buttons share a horizontal layout, while more than two are stacked one per row.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using App.Droid.Extensions;
using JetBrains.Annotations;

namespace App.Droid.Utils.Componentes;

public class MessageDialog : Dialog
{
    private TextView _tvTitle;
    private TextView _tvMessage;
    private LinearLayout _llButtonsContainer;
    /// <summary>
    /// Must be set through AdicionarConteudo before the dialog is shown, because OnCreate reads it.
    /// </summary>
    private NotificationConfigBody _notificationConfigBody;

    /// <summary>
    /// Holds the dialog most recently created by ExibirNotificacao; each new call replaces it.
    /// </summary>
    public static MessageDialog DialogDeMensagem { get; private set; }
    private ProgressBar _pbBarraDeProgresso;

    protected override void OnCreate(
        Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The NoTitle feature is requested before SetContentView, since Android rejects window
        // feature requests made after content is set.
        RequestWindowFeature((int)WindowFeatures.NoTitle);

        SetContentView(Resource.Layout.dialog_message);
        // A transparent window background lets only the layout's own background show.
        Window?.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

        _llButtonsContainer = FindViewById<LinearLayout>(Resource.Id.ll_dialog_message_buttons_container);
        _tvTitle = FindViewById<TextView>(Resource.Id.tv_dialog_message_title);
        _tvMessage = FindViewById<TextView>(Resource.Id.tv_dialog_message_mensagem);
        _pbBarraDeProgresso = FindViewById<ProgressBar>(Resource.Id.progress_bar);

        ConfigurarNotificacao(_notificationConfigBody);
    }

    /// <summary>
    /// Only stores the body; it takes effect when OnCreate runs during Show.
    /// </summary>
    public void AdicionarConteudo(NotificationConfigBody configBody)
    {
        _notificationConfigBody = configBody;
    }

    private void ConfigurarNotificacao(
        NotificationConfigBody configBody)
    {
        SetMessageTitle(configBody.Title);

        SetCustomMessage(configBody.Message);

        // Without the button container, the dialog shows only the title and message.
        if (_llButtonsContainer == null)
        {
            return;
        }

        switch (configBody.Tipo)
        {
            case TipoDeDialog.Botao:
                ConfigurarTipoBotao(configBody);
                break;

            case TipoDeDialog.Progresso:
                ConfigurarTipoProgresso();
                break;

            default:
                ConfigurarTipoBotao(configBody);
                break;
        }

        var linearLayout = FindViewById<LinearLayout>(Resource.Id.ll_dialog_message_buttons_container);

        linearLayout?.RequestLayout();

        // -1 and -2 are MatchParent and WrapContent, so the dialog takes the full width and only
        // the height its content needs.
        Window?.SetLayout(-1, -2);
    }

    private void ConfigurarTipoBotao(NotificationConfigBody configBody)
    {
        // Three or more buttons each get their own inflated row, added one below another; two or
        // fewer go into one horizontal layout.
        if (configBody.Butons.Count > 2)
        {
            configBody.Butons.ForEach(
                b => _llButtonsContainer?.AddView(b.BuscarBotaoVerticalConfigurado(Context, DialogDeMensagem)));

            return;
        }

        _llButtonsContainer?.AddView(BuscarBotaoHorizontalConfigurado(Context, configBody.Butons));
    }

    private void ConfigurarTipoProgresso()
    {
        _pbBarraDeProgresso.ExibirView();
        _pbBarraDeProgresso.ProgressDrawable = ContextCompat.GetDrawable(Context, Resource.Drawable.looping_progress);
        _pbBarraDeProgresso.Indeterminate = true;
        // A progress dialog cannot be closed by the user; EncerrarNotificacao dismisses it.
        SetCancelable(false);
    }

    private ConstraintLayout BuscarBotaoHorizontalConfigurado(
        Context context,
        List<ButtonConfig> botoes)
    {
        var view = LayoutInflater.From(context)
            ?.Inflate(Resource.Layout.dialog_message_buttons, null);

        if (view is not ConstraintLayout container)
        {
            return null;
        }

        botoes.ForEach(botao =>
        {
            // Positivo fills the positive slot. Negativo and Neutral both go to the negative slot,
            // so two buttons of those types would configure the same view.
            var botaoViewId = botao.Type == ButtonConfig.ButtonType.Positivo
                ? Resource.Id.tv_button_positivo
                : Resource.Id.tv_button_negativo;

            var botaoView = container.FindViewById<TextView>(botaoViewId);

            ConfigurarBotao(context, botaoView, botao);
        });

        return container;
    }

    private static void ConfigurarBotao(Context context, TextView botaoView, ButtonConfig botao)
    {
        // A slot view is shown only when a button is assigned to it.
        botaoView.ExibirView();
        botaoView.Text = botao.Text;
        botaoView.SetTextColor(ContextCompat.GetColorStateList(context, botao.ColorText));
        // The handler passes the static DialogDeMensagem, not necessarily the dialog that owns
        // this view.
        botaoView.Click += (sender, args) => { botao.OnClick?.Invoke(DialogDeMensagem); };
    }

    private void SetMessageTitle(string title)
    {
        _tvTitle.Text = title;
    }

    private void SetCustomMessage(string message)
    {
        _tvMessage.Text = message;
    }

    protected MessageDialog(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public MessageDialog([NotNull] Context context) : base(context)
    {
    }

    protected MessageDialog([NotNull] Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener)
        : base(
            context,
            cancelable,
            cancelListener)
    {
    }

    public MessageDialog([NotNull] Context context, int themeResId) : base(context, themeResId)
    {
    }

    protected MessageDialog([NotNull] Context context, bool cancelable, [NotNull] EventHandler cancelHandler) : base(
        context, cancelable, cancelHandler)
    {
    }

    public static void
        ExibirNotificacao([NotNull] Context context, NotificationConfigBody configBody)
    {
        // The steps run in this order because Show triggers OnCreate, which needs the body already
        // stored.
        DialogDeMensagem = new MessageDialog(context);
        DialogDeMensagem.AdicionarConteudo(configBody);
        DialogDeMensagem.Show();
    }

    public static void EncerrarNotificacao()
    {
        DialogDeMensagem?.Dismiss();
    }

    public class NotificationConfigBody
    {
        public string Title;
        public string Message;
        public List<ButtonConfig> Butons;
        public TipoDeDialog Tipo;

        public NotificationConfigBody(string titulo, string mensagem, List<ButtonConfig> buttonConfigs,
            TipoDeDialog tipoDeDialog = TipoDeDialog.Botao)
        {
            Title = titulo;
            Message = mensagem;
            Butons = buttonConfigs;
            Tipo = tipoDeDialog;
        }
    }

    public class ButtonConfig
    {
        [IdRes] public int Id;
        public string Text;
        [DrawableRes] public int ColorText;
        public ButtonType Type;
        public Action<MessageDialog> OnClick;

        /// <summary>
        /// Each member's value is a colour resource id, and it serves as the default text colour
        /// for buttons of that type.
        /// </summary>
        public enum ButtonType
        {
            Positivo = Resource.Color.cor_text_peltaro_branco,
            Negativo = Resource.Color.cor_icones_texto_peltaro_warning_negative,
            Neutral = Resource.Color.cor_text_peltaro_preto,
        }

        public ButtonConfig(
            [IdRes] int id,
            string text,
            Action<MessageDialog> onClick = null,
            ButtonType type = ButtonType.Positivo,
            [ColorRes] int colorText = 0)
        {
            Id = id;
            Text = text;
            OnClick = onClick;
            Type = type;
            // Example: with colorText 0 and type Negativo, ColorText becomes the warning_negative
            // colour id.
            ColorText = colorText != 0 ? colorText : (int)type;
        }

        /// <summary>
        /// Inflates one standalone button row for the stacked layout, and returns null if the
        /// inflated root is not a ConstraintLayout.
        /// </summary>
        public ConstraintLayout BuscarBotaoVerticalConfigurado(Context context, MessageDialog dialogDeMensagem)
        {
            var view = LayoutInflater.From(context)
                ?.Inflate(Resource.Layout.button_configuravel_dialog, null);

            if (view is not ConstraintLayout container)
            {
                return null;
            }

            var botao = container.FindViewById<TextView>(Resource.Id.tv_botao_configuravel_dialog);

            botao.Text = Text;

            // The colour is applied only for a positive id; otherwise the layout's own text colour
            // stays.
            if (ColorText > 0)
            {
                botao.SetTextColor(ContextCompat.GetColorStateList(context, ColorText));
            }

            botao.Click += (sender, args) =>
            {
                // Clicks do nothing when no dialog was passed in.
                if (dialogDeMensagem != null)
                {
                    OnClick?.Invoke(dialogDeMensagem);
                }
            };
            return container;
        }
    }
}
