// Replacement for the app's backend API (a stand-in on 127.0.0.1, not the product's server).
// dotnet run --project stubs/Servidor -- --urls "http://127.0.0.1:5080;https://127.0.0.1:5443" [--certificado <pem> --chave <pem>]
//   [--dados <file>] [--pagina <rows per sync page>]
// Serves the same paths under /api/ and at the root, on every address of --urls; an https one takes the certificate
// and key given (PEM files). Data lives in its own JSON file (default: the system temp folder), seeded from
// Dados/semente.json on the first start, where "$https" stands for the https address of --urls (the image links).
using System.Security.Cryptography.X509Certificates;
using Servidor;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var arquivo = builder.Configuration["dados"] ?? Path.Combine(Path.GetTempPath(), "servidor-substituto", "dados.json");
Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(arquivo)));
if (int.TryParse(builder.Configuration["pagina"], out var tamanhoDaPagina) && tamanhoDaPagina > 0)
    Sincronizacao.TamanhoDaPagina = tamanhoDaPagina;
var certificado = builder.Configuration["certificado"];
if (certificado != null)
    builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h =>
        h.ServerCertificate = X509Certificate2.CreateFromPemFile(certificado, builder.Configuration["chave"])));
var https = (builder.Configuration["urls"] ?? "").Split(';').FirstOrDefault(u => u.StartsWith("https://"))?.TrimEnd('/');
var armazem = new Armazem(Path.GetFullPath(arquivo), Path.Combine(AppContext.BaseDirectory, "Dados", "semente.json"), https);

builder.Services.AddSingleton(armazem);
var app = builder.Build();
// One line per request: method, path with query, status.
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} {ctx.Response.StatusCode}");
});
app.UsePathBase("/api");
// Routing after the base is taken off, so /api/x/ meets x/'s route, not the bucket's /{bucket}/{key}.
app.UseRouting();
app.Logger.LogInformation("Dados em {Arquivo}", Path.GetFullPath(arquivo));

// Login checks and sign-up.
app.MapGet("/verificar_online/", () => Results.Text("true", "text/plain"));
app.MapGet("/colaboradores_multicontas/", (HttpContext ctx, Armazem a) => Consultas.Multicontas(ctx, a));
app.MapGet("/verificar-bloqueio/", (HttpContext ctx, Armazem a) => Consultas.Bloqueio(ctx, a));
app.MapPost("/validar_cadastro_conta/", (HttpContext ctx, Armazem a) => Consultas.ValidarConta(ctx, a));
app.MapPost("/cadastrar_conta_resumido/", (HttpContext ctx, Armazem a) => Consultas.CadastrarConta(ctx, a));

// The sync lists, and the uploads of the lists the app sends.
foreach (var modelo in Sincronizacao.Modelos)
{
    app.MapGet("/" + modelo.Caminho, (HttpContext ctx, Armazem a) => Sincronizacao.Listar(ctx, a, modelo));
    if (!modelo.Envia) continue;
    app.MapPost("/" + modelo.Caminho, (HttpContext ctx, Armazem a) => Sincronizacao.Criar(ctx, a, modelo));
    app.MapPut("/" + modelo.Caminho + "{id:int}/", (HttpContext ctx, Armazem a, int id) => Sincronizacao.Alterar(ctx, a, modelo, id));
}

// Orders.
app.MapPost("/pedidos/", (HttpContext ctx, Armazem a) => Pedidos.Receber(ctx, a));
app.MapPost("/pedidos/pdf/", (HttpContext ctx, Armazem a) => Pedidos.Pdf(ctx, a));
app.MapPost("/enviar_email_pedido/", (HttpContext ctx, Armazem a) => Pedidos.EnviarEmail(ctx, a));
app.MapGet("/indicadores-mobile/", (HttpContext ctx, Armazem a) => Pedidos.Indicadores(ctx, a));

// Online queries.
app.MapGet("/limites-credito-cliente/{id:int}/", (HttpContext ctx, Armazem a, int id) => Consultas.LimiteCredito(ctx, a, id));
app.MapGet("/notas-fiscais-cliente/{id:int}/", (HttpContext ctx, Armazem a, int id) => Consultas.NotasFiscais(ctx, a, id));
app.MapGet("/clientes/{id:int}/acesso_b2b/", (HttpContext ctx, Armazem a, int id) => Consultas.AcessoB2B(ctx, a, id));
app.MapPost("/clientes/{id:int}/acesso_b2b/", (HttpContext ctx, Armazem a, int id) => Consultas.CriarAcessoB2B(ctx, a, id));
app.MapPost("/consultar_cliente_por_cnpj_receita/", (HttpContext ctx, Armazem a) => Consultas.ConsultarCnpj(ctx, a));
app.MapGet("/novidades/", (HttpContext ctx, Armazem a) => Consultas.Novidades(ctx, a));
app.MapGet("/novidades.html", () => Consultas.PaginaDeNovidades(armazem));

// Files handed out by link (order and invoice PDFs), without auth.
app.MapGet("/files/{nome}", (string nome) =>
{
    var caminho = Path.Combine(armazem.PastaArquivos, Path.GetFileName(nome));
    if (!File.Exists(caminho)) return Results.NotFound();
    return Results.File(caminho, nome.EndsWith(".xml") ? "application/xml" : "application/pdf");
});

// Product and variation images (the app fetches them over https).
app.MapGet("/midia/{**caminho}", (string caminho) => Arquivos.Midia(caminho));

// The S3 bucket of the uploaded files (path style: the client's ServiceURL is this server's root).
app.MapPut("/{bucket}/{**chave}", (HttpContext ctx, string bucket, string chave) => Arquivos.GuardarObjeto(ctx, armazem, bucket, chave));

app.Run();
