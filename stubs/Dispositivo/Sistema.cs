// Part of the device stand-in: what the user does outside the app's views: taps a notification on the notification
// shade (its content PendingIntent is sent), opens the app from its launcher icon, and follows a link of the page a
// WebView on the screen shows (the app's WebViewClient may take it, else the WebView loads it).
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Views;
using Android.Webkit;

namespace Aparelho
{
    static class Sistema
    {
        static NotificationManager Notificacoes => (NotificationManager)ServicosDoSistema.Criar(Context.NotificationService, Dispositivo.Aplicacao);

        /// <summary>'notificacao': lists the notifications showing; 'notificacao n': taps the n-th (from 0).</summary>
        public static Action Notificacao(string resto)
        {
            var ativas = Notificacoes.Ativas;
            if (resto.Length == 0)
            {
                if (ativas.Count == 0) Console.WriteLine("(nenhuma notificação)");
                for (int i = 0; i < ativas.Count; i++) Console.WriteLine($"  #{i} {ativas[i].Notificacao}");
                return null;
            }
            if (!int.TryParse(resto, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) || n < 0)
                throw new ErroDeComando($"número inválido '{resto}'");
            if (n >= ativas.Count) throw new ErroDeComando($"há {ativas.Count} notificações");
            var id = ativas[n].Id;
            return () => Notificacoes.Tocar(id);
        }

        /// <summary>'link n' or 'link texto': the n-th link (from 0) of the page shown, or the first whose text holds the text.</summary>
        public static Action Link(string resto)
        {
            if (resto.Length == 0) throw new ErroDeComando("falta <n|texto>");
            var web = AcharWebView(Dispositivo.AtividadeAtual?.Window.DecorView) ?? throw new ErroDeComando("não há página web nesta tela");
            var links = web.Links;
            string url;
            if (int.TryParse(resto, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) && n >= 0)
                url = n < links.Count ? links[n].Url : throw new ErroDeComando($"a página tem {links.Count} links");
            else
                url = links.FirstOrDefault(l => l.Texto.Contains(resto, StringComparison.OrdinalIgnoreCase)).Url
                    ?? throw new ErroDeComando($"a página não tem link '{resto}'");
            return () => web.AbrirLink(url);
        }

        static WebView AcharWebView(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return null;
            if (v is WebView web) return web;
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    if (AcharWebView(g.GetChildAt(i)) is WebView achada) return achada;
            return null;
        }
    }
}
