// Stand-in for Android.Webkit.WebView / WebViewClient / WebSettings (Mono.Android): LoadUrl fetches the page over HTTP
// (with the extra headers) and keeps its address, title and content (LoadData/LoadDataWithBaseURL: the HTML given), with
// its plain text and links for the device's screen; the client hears OnPageStarted / OnPageFinished / OnReceivedError,
// and a tapped link goes through ShouldOverrideUrlLoading.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        static readonly HttpClient Http = new HttpClient();
        readonly Stack<string> _historico = new Stack<string>();
        WebViewClient _cliente = new WebViewClient();
        IDictionary<string, string> _cabecalhos;
        int _geracao;

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        public string Title { get; private set; }
        public int Progress { get; private set; }
        /// <summary>The last page's content as received (HTML).</summary>
        public string Conteudo { get; private set; }
        public WebViewClient WebViewClient => _cliente;

        /// <summary>The page as plain text: tags (scripts and styles with their content) taken out, one line a block.</summary>
        public string Texto
        {
            get
            {
                var html = Regex.Replace(Conteudo ?? "", @"<(script|style|head)\b.*?</\1\s*>|<!--.*?-->", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                html = Regex.Replace(html, @"<\s*(br|/?(p|div|li|ul|ol|tr|table|h[1-6]|section|article|header|footer|nav|title))\b[^>]*>", "\n", RegexOptions.IgnoreCase);
                var texto = System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " "));
                var linhas = new List<string>();
                foreach (var l in texto.Split('\n'))
                {
                    var limpa = Regex.Replace(l, @"\s+", " ").Trim();
                    if (limpa.Length > 0) linhas.Add(limpa);
                }
                return string.Join("\n", linhas);
            }
        }

        /// <summary>The page's links (a href): their text and address, a relative one resolved against the page's address.</summary>
        public IReadOnlyList<(string Texto, string Url)> Links
        {
            get
            {
                var links = new List<(string, string)>();
                Uri.TryCreate(Url, UriKind.Absolute, out var base_);
                foreach (Match m in Regex.Matches(Conteudo ?? "", @"<a\b[^>]*?\bhref\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))[^>]*>(.*?)</a\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    var href = System.Net.WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value).Trim();
                    if (href.Length == 0 || href.StartsWith("#") || href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)) continue;
                    var relativa = !Regex.IsMatch(href, "^[a-zA-Z][a-zA-Z0-9+.-]*:");
                    if (relativa && base_ != null && (base_.Scheme == "http" || base_.Scheme == "https") && Uri.TryCreate(base_, href, out var absoluta)) href = absoluta.AbsoluteUri;
                    var texto = Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(m.Groups[4].Value, "<[^>]*>", " ")), @"\s+", " ").Trim();
                    links.Add((texto, href));
                }
                return links;
            }
        }
        public WebChromeClient WebChromeClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => _cliente = client ?? new WebViewClient();
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void LoadUrl(string url) => LoadUrl(url, null);
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            if (Url != null && Url != url) _historico.Push(Url);
            _cabecalhos = additionalHttpHeaders;
            Carregar(url, additionalHttpHeaders);
        }
        public void LoadData(string data, string mimeType, string encoding) => Mostrar("data:" + mimeType, data);
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Mostrar(baseUrl ?? "about:blank", data);
        public void Reload() { if (Url != null) Carregar(Url, _cabecalhos); }
        public void StopLoading() => _geracao++;
        /// <summary>
        /// Does nothing in this stub, unlike Android, which empties the WebView's cache.
        /// </summary>
        public void ClearCache(bool includeDiskFiles) { }
        public void ClearHistory() => _historico.Clear();
        public bool CanGoBack() => _historico.Count > 0;
        public void GoBack() { if (_historico.Count > 0) Carregar(_historico.Pop(), null); }
        /// <summary>
        /// No script runs in this stub and the callback always gets the text null, unlike Android,
        /// which runs the script and passes back its result.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => resultCallback?.OnReceiveValue(new Java.Lang.String("null"));

        /// <summary>The user taps a link to <paramref name="url"/>: the client may take it (ShouldOverrideUrlLoading), else it loads.</summary>
        public void AbrirLink(string url)
        {
            var pedido = new PedidoWeb(Android.Net.Uri.Parse(url), true);
            if (_cliente.ShouldOverrideUrlLoading(this, pedido)) return;
            if (Url != null) _historico.Push(Url);
            Carregar(url, null);
        }

        void Carregar(string url, IDictionary<string, string> cabecalhos)
        {
            int geracao = ++_geracao;
            Url = OriginalUrl = url;
            Progress = 0;
            _cliente.OnPageStarted(this, url, null);
            // Any address that is not http or https gives an empty page in this stub, unlike
            // Android, which also loads file, data and about addresses.
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Post(() => { if (geracao == _geracao) Mostrar(url, ""); });
                return;
            }
            Android.Host.Dispositivo.IniciarOperacao();
            Task.Run(async () =>
            {
                try
                {
                    using var pedido = new HttpRequestMessage(HttpMethod.Get, url);
                    if (cabecalhos != null)
                        foreach (var c in cabecalhos) pedido.Headers.TryAddWithoutValidation(c.Key, c.Value);
                    if (Settings.UserAgentString != null) pedido.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
                    // HttpClient follows redirects by itself here, so ShouldOverrideUrlLoading is
                    // never asked about them, unlike Android, which can consult the client on a
                    // main-frame redirect.
                    using var resposta = await Http.SendAsync(pedido);
                    var corpo = await resposta.Content.ReadAsStringAsync();
                    Post(() =>
                    {
                        if (geracao != _geracao) return;
                        if (!resposta.IsSuccessStatusCode)
                            _cliente.OnReceivedHttpError(this, new PedidoWeb(Android.Net.Uri.Parse(url), true), new WebResourceResponse("text/html", "utf-8", (int)resposta.StatusCode, resposta.ReasonPhrase));
                        Mostrar(url, corpo);
                    });
                }
                catch (Exception ex)
                {
                    Post(() =>
                    {
                        if (geracao != _geracao) return;
                        // Every failure is reported as Connect in this stub, unlike Android, which
                        // gives separate codes for host lookup, timeout and other errors.
                        _cliente.OnReceivedError(this, ClientError.Connect, ex.Message, url);
                        Mostrar(url, "");
                    });
                }
                finally { Android.Host.Dispositivo.ConcluirOperacao(); }
            });
        }

        void Mostrar(string url, string conteudo)
        {
            Url = url;
            Conteudo = conteudo;
            var titulo = Regex.Match(conteudo ?? "", @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Title = titulo.Success ? System.Net.WebUtility.HtmlDecode(titulo.Groups[1].Value.Trim()) : url;
            Progress = 100;
            // Progress jumps straight to 100, and OnReceivedTitle is never called in this stub,
            // unlike Android, which reports progress step by step and passes the title to the
            // chrome client.
            WebChromeClient?.OnProgressChanged(this, 100);
            _cliente.OnPageFinished(this, url);
        }

        sealed class PedidoWeb : Java.Lang.Object, IWebResourceRequest
        {
            public PedidoWeb(Android.Net.Uri url, bool principal) { Url = url; IsForMainFrame = principal; }
            public Android.Net.Uri Url { get; }
            public bool IsForMainFrame { get; }
            public bool HasGesture => true;
            public bool IsRedirect => false;
            public string Method => "GET";
            public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
        }
    }

    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
        bool IsForMainFrame { get; }
        bool HasGesture { get; }
        bool IsRedirect { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase)
        {
            MimeType = mimeType; Encoding = encoding; StatusCode = statusCode; ReasonPhrase = reasonPhrase;
        }
        public string MimeType { get; }
        public string Encoding { get; }
        public int StatusCode { get; }
        public string ReasonPhrase { get; }
    }

    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8 }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        protected WebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request?.Url?.ToString());
        [Obsolete] public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual void OnReceivedTitle(WebView view, string title) { }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool AllowFileAccess { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        /// <summary>
        /// Null by default in this stub, so HttpClient's own header is sent, unlike Android, which
        /// returns the default user agent.
        /// </summary>
        public string UserAgentString { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public bool AppCacheEnabled { get; private set; }
        public bool SupportZoom { get; private set; } = true;
        public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }
}
