// Replacement for the app's backend API (a stand-in, not the product's server): HTTP Basic
// e-mail:senha against its users, the company header, and the JSON replies.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor;

/// <summary>The logged account: the user, the company's data and the user's collaborator row in it.</summary>
public record Conta(JObject Usuario, JObject Empresa, JObject Colaborador)
{
    public int EmpresaId => (int)Empresa["id"];
    public int ColaboradorId => (int)Colaborador["id"];
    public bool Administrador => (bool?)Colaborador["administrador"] ?? false;
}

public static class Acesso
{
    /// <summary>The user whose e-mail and password are in the Authorization header, or null.</summary>
    public static JObject Usuario(HttpRequest req, Armazem armazem)
    {
        var cabecalho = req.Headers.Authorization.ToString();
        if (!cabecalho.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
        string texto;
        try { texto = Encoding.UTF8.GetString(Convert.FromBase64String(cabecalho.Substring(6).Trim())); }
        catch (FormatException) { return null; }
        var separador = texto.IndexOf(':');
        if (separador < 0) return null;
        var email = texto.Substring(0, separador);
        var senha = texto.Substring(separador + 1);
        return armazem.Usuarios.FirstOrDefault(u => string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase) && (string)u["senha"] == senha);
    }

    /// <summary>The user's collaborator rows, one per company where the e-mail is an active collaborator.</summary>
    public static IEnumerable<(JObject empresa, JObject colaborador)> Contas(Armazem armazem, JObject usuario) =>
        from empresa in armazem.Empresas
        from colaborador in Armazem.Tabela(empresa, "colaboradores/").Children<JObject>()
        where string.Equals((string)colaborador["email"], (string)usuario["email"], StringComparison.OrdinalIgnoreCase)
              && !((bool?)colaborador["excluido"] ?? false)
        select (empresa, colaborador);

    /// <summary>
    /// Credentials plus the company header (TORBETEC-EMPRESA, or MEUSPEDIDOS-EMPRESA from the indicators page).
    /// Wrong credentials, a company the user has no account in, or a blocked collaborator: 400 {mensagem, tipo_erro}.
    /// </summary>
    public static Conta Autenticar(HttpContext ctx, Armazem armazem, out IResult erro)
    {
        lock (armazem.Trava)
        {
            erro = null;
            var usuario = Usuario(ctx.Request, armazem);
            if (usuario == null)
            {
                erro = Respostas.Erro(400, "E-mail ou senha incorretos.", "credenciais_invalidas");
                return null;
            }
            var cabecalho = ctx.Request.Headers["TORBETEC-EMPRESA"].ToString();
            if (string.IsNullOrEmpty(cabecalho)) cabecalho = ctx.Request.Headers["MEUSPEDIDOS-EMPRESA"].ToString();
            int.TryParse(cabecalho, out var empresaId);
            var (empresa, colaborador) = Contas(armazem, usuario).FirstOrDefault(c => (int)c.empresa["id"] == empresaId);
            if (empresa == null)
            {
                erro = Respostas.Erro(400, "Você não tem acesso a esta empresa.", "empresa_sem_acesso");
                return null;
            }
            if ((bool?)usuario["bloqueado"] ?? false)
            {
                erro = Respostas.Erro(400, "Seu usuário está bloqueado. Entre em contato com o administrador da conta.", "colaborador_bloqueado");
                return null;
            }
            return new Conta(usuario, empresa, colaborador);
        }
    }
}

public static class Respostas
{
    public static IResult Json(JToken corpo, int status = 200) =>
        Results.Content(corpo.ToString(Formatting.None), "application/json; charset=utf-8", Encoding.UTF8, status);

    public static IResult Erro(int status, string mensagem, string tipoErro = null) =>
        Json(new JObject { ["mensagem"] = mensagem, ["tipo_erro"] = tipoErro }, status);

    /// <summary>The request body as JSON, or null when it is not JSON.</summary>
    public static async Task<JToken> LerObjeto(HttpContext ctx)
    {
        using var leitor = new StreamReader(ctx.Request.Body, Encoding.UTF8);
        var texto = await leitor.ReadToEndAsync();
        try { return string.IsNullOrWhiteSpace(texto) ? null : Armazem.Ler(texto); }
        catch (JsonException) { return null; }
    }
}
