// Replacement for the app's backend API (a stand-in, not the product's server): login checks,
// account sign-up and the online queries (credit limit, invoices, B2B access, CNPJ lookup, news).
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Servidor;

public static class Consultas
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static string Dia(DateTime d) => d.ToString(Armazem.FormatoData, Inv);
    static DateTime Data(JToken t) => DateTime.TryParse((string)t, Inv, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

    /// <summary>GET colaboradores_multicontas/: every account of these credentials; [] when they are wrong.</summary>
    public static IResult Multicontas(HttpContext ctx, Armazem armazem)
    {
        lock (armazem.Trava)
        {
            var usuario = Acesso.Usuario(ctx.Request, armazem);
            if (usuario == null) return Respostas.Json(new JArray());
            return Respostas.Json(new JArray(Acesso.Contas(armazem, usuario).Select(c => new JObject
            {
                ["id"] = c.colaborador["id"], ["empresa_id"] = c.empresa["id"],
                ["nome_empresa"] = Armazem.Linha(c.empresa, "empresa/", (int)c.empresa["id"])?["empresa"],
                ["nome"] = c.colaborador["nome"], ["email"] = c.colaborador["email"],
                ["administrador"] = (bool?)c.colaborador["administrador"] ?? false,
                ["data_vencimento"] = usuario["data_vencimento"], ["data_tolerancia"] = usuario["data_tolerancia"],
            })));
        }
    }

    /// <summary>GET verificar-bloqueio/: text true when the company is blocked (flag, or the user's payment tolerance has passed).</summary>
    public static IResult Bloqueio(HttpContext ctx, Armazem armazem)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        var bloqueada = ((bool?)conta.Empresa["bloqueada"] ?? false) || Data(conta.Usuario["data_tolerancia"]).Date < DateTime.Today;
        return Results.Text(bloqueada ? "true" : "false", "text/plain");
    }

    /// <summary>
    /// The sign-up form's errors by field (never null), and whether the e-mail is taken. The first step (validar_cadastro_conta/)
    /// sends only name, e-mail and password; the company name and phone are checked with the full sign-up.
    /// </summary>
    static (JObject erros, bool emailExistente) ValidarCadastro(Armazem armazem, JObject d, bool completo)
    {
        var erros = new JObject();
        void Erro(string campo, string msg) => erros[campo] = new JArray(msg);
        var email = ((string)d["email"] ?? "").Trim();
        if (string.IsNullOrWhiteSpace((string)d["nome"])) Erro("nome", "Informe o seu nome.");
        if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) Erro("email", "Informe um e-mail válido.");
        var existente = armazem.Usuarios.Any(u => string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase));
        if (existente) Erro("email", "Já existe uma conta com este e-mail.");
        if (((string)d["senha"] ?? "").Length < 6) Erro("senha", "A senha deve ter no mínimo 6 caracteres.");
        if (!completo) return (erros, existente);
        if (string.IsNullOrWhiteSpace((string)d["nome_empresa"])) Erro("nome_empresa", "Informe o nome da empresa.");
        if (Regex.Replace((string)d["telefone"] ?? "", @"\D", "").Length < 10) Erro("telefone", "Informe um telefone com DDD.");
        return (erros, existente);
    }

    /// <summary>POST validar_cadastro_conta/ (no auth), the sign-up's first step: {sucesso, email_existente, erros_form_colaborador}.</summary>
    public static async Task<IResult> ValidarConta(HttpContext ctx, Armazem armazem)
    {
        var dados = await Respostas.LerObjeto(ctx) as JObject ?? new JObject();
        lock (armazem.Trava)
        {
            var (erros, existente) = ValidarCadastro(armazem, dados, false);
            return Respostas.Json(new JObject { ["sucesso"] = erros.Count == 0, ["email_existente"] = existente, ["erros_form_colaborador"] = erros });
        }
    }

    /// <summary>POST cadastrar_conta_resumido/ (no auth): validates like above, then creates the company and its administrator.</summary>
    public static async Task<IResult> CadastrarConta(HttpContext ctx, Armazem armazem)
    {
        var d = await Respostas.LerObjeto(ctx) as JObject ?? new JObject();
        lock (armazem.Trava)
        {
            var (erros, existente) = ValidarCadastro(armazem, d, true);
            var resposta = new JObject { ["sucesso"] = erros.Count == 0, ["email_existente"] = existente, ["erros_form_colaborador"] = erros };
            if (erros.Count > 0) return Respostas.Json(resposta);

            var agora = Armazem.Agora();
            var empresaId = armazem.NovoId();
            var colaboradorId = armazem.NovoId();
            var email = ((string)d["email"]).Trim();
            var nomeEmpresa = ((string)d["nome_empresa"]).Trim();
            var slug = Regex.Replace(nomeEmpresa.ToLowerInvariant(), @"[^a-z0-9]+", "-").Trim('-') + "-" + empresaId;
            JObject Linha(JObject l) { l["ultima_alteracao"] = agora; return l; }
            var tabelas = new JObject
            {
                ["empresa/"] = new JArray(Linha(new JObject { ["id"] = empresaId, ["empresa"] = nomeEmpresa, ["telefone"] = d["telefone"], ["email"] = email, ["data_cadastro"] = agora, ["slug"] = slug, ["plano"] = "Teste", ["casas_decimais_quantidade"] = 2 })),
                ["informacoes_empresa/"] = new JArray(Linha(new JObject { ["id"] = armazem.NovoId(), ["name"] = nomeEmpresa, ["email"] = email, ["DataCadastro"] = agora, ["EmpresaID"] = empresaId.ToString(), ["StatusCliente"] = "teste", ["OrigemCadastro"] = "app", ["EhCliente"] = false, ["Plano"] = "Teste", ["QuantidadeUsuarios"] = (int?)d["quantidade_usuarios"] ?? 1, ["Segmento"] = d["segmento"]?.ToString() })),
                ["colaboradores/"] = new JArray(Linha(new JObject { ["id"] = colaboradorId, ["nome"] = d["nome"], ["email"] = email, ["telefone"] = d["telefone"], ["login"] = email, ["administrador"] = true, ["responsavel"] = true, ["excluido"] = false, ["usuario_id"] = colaboradorId, ["empresa_id"] = empresaId })),
            };
            ((JArray)armazem.Dados["empresas"]).Add(new JObject
            {
                ["id"] = empresaId, ["bloqueada"] = false, ["proximo_numero_pedido"] = 1, ["limites_credito"] = new JArray(),
                ["notas_fiscais"] = new JArray(), ["acessos_b2b"] = new JArray(), ["emails_enviados"] = new JArray(), ["tabelas"] = tabelas,
            });
            // A trial account: 15 days of use.
            ((JArray)armazem.Dados["usuarios"]).Add(new JObject
            {
                ["email"] = email, ["senha"] = d["senha"], ["data_vencimento"] = Dia(DateTime.Today.AddDays(15)),
                ["data_tolerancia"] = Dia(DateTime.Today.AddDays(15)), ["bloqueado"] = false,
            });
            armazem.Salvar();
            resposta["empresa_id"] = empresaId;
            resposta["colaborador_id"] = colaboradorId;
            return Respostas.Json(resposta);
        }
    }

    /// <summary>GET limites-credito-cliente/{id}/: the client's limit less its open orders.</summary>
    public static IResult LimiteCredito(HttpContext ctx, Armazem armazem, int clienteId)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        lock (armazem.Trava)
        {
            if (Armazem.Linha(conta.Empresa, "clientes/", clienteId) == null) return Respostas.Erro(404, "Cliente não encontrado.");
            var limite = conta.Empresa["limites_credito"]?.Children<JObject>().FirstOrDefault(l => (int)l["cliente_id"] == clienteId);
            var empresa = new JObject { ["limite_total"] = null, ["limite_disponivel"] = null };
            if (limite != null)
            {
                var total = (decimal)limite["limite_total"];
                empresa["limite_total"] = total;
                empresa["limite_disponivel"] = total - Pedidos.EmAberto(conta.Empresa, clienteId);
            }
            return Respostas.Json(new JObject { ["empresa"] = empresa, ["trademaster"] = null });
        }
    }

    const int NotasPorPagina = 10;

    /// <summary>GET notas-fiscais-cliente/{id}/?pagina=N: one page of the client's invoices, newest first, with links to their PDF and XML.</summary>
    public static IResult NotasFiscais(HttpContext ctx, Armazem armazem, int clienteId)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        if (!int.TryParse(ctx.Request.Query["pagina"], out var pagina) || pagina < 1) pagina = 1;
        lock (armazem.Trava)
        {
            var cliente = Armazem.Linha(conta.Empresa, "clientes/", clienteId);
            if (cliente == null) return Respostas.Erro(404, "Cliente não encontrado.");
            var notas = (conta.Empresa["notas_fiscais"] as JArray ?? new JArray()).Children<JObject>()
                        .Where(n => (int)n["cliente_id"] == clienteId).OrderByDescending(n => Data(n["data_emissao"])).ToList();
            var lista = new JArray();
            foreach (var n in notas.Skip((pagina - 1) * NotasPorPagina).Take(NotasPorPagina))
            {
                var nome = $"nota-{conta.EmpresaId}-{n["id"]}";
                var pdf = Path.Combine(armazem.PastaArquivos, nome + ".pdf");
                if (!File.Exists(pdf))
                {
                    File.WriteAllBytes(pdf, PdfSimples.Gerar($"Nota fiscal {n["numero"]}", new[]
                    {
                        $"Nota fiscal nº {n["numero"]}   Emissão: {Data(n["data_emissao"]):dd/MM/yyyy}",
                        $"Destinatário: {cliente["razao_social"]}  CNPJ/CPF: {cliente["cnpj"]}",
                        $"Valor total: R$ {((decimal)n["valor"]).ToString("N2", new CultureInfo("pt-BR"))}",
                    }));
                    File.WriteAllText(Path.Combine(armazem.PastaArquivos, nome + ".xml"),
                        $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><nota><numero>{n["numero"]}</numero><emissao>{Data(n["data_emissao"]):yyyy-MM-dd}</emissao>" +
                        $"<destinatario>{WebUtility.HtmlEncode((string)cliente["razao_social"])}</destinatario><valor>{((decimal)n["valor"]).ToString(Inv)}</valor></nota>");
                }
                lista.Add(new JObject
                {
                    ["id"] = n["id"], ["pedido_id"] = n["pedido_id"], ["pedido_numero"] = n["pedido_numero"], ["numero"] = n["numero"],
                    ["data_emissao"] = n["data_emissao"], ["valor"] = n["valor"],
                    ["link_pdf"] = Pedidos.Link(ctx, nome + ".pdf"), ["link_xml"] = Pedidos.Link(ctx, nome + ".xml"),
                });
            }
            var proxima = notas.Count > pagina * NotasPorPagina ? (int?)(pagina + 1) : null;
            return Respostas.Json(new JObject { ["notas_fiscais"] = lista, ["proxima_pagina"] = proxima });
        }
    }

    static IEnumerable<string> EmailsDoCliente(JObject cliente) =>
        (cliente["emails"] as JArray ?? new JArray()).Select(e => (string)e["email"])
            .Concat((cliente["contatos"] as JArray ?? new JArray()).SelectMany(c => (c["emails"] as JArray ?? new JArray()).Select(e => (string)e["email"])))
            .Where(e => !string.IsNullOrWhiteSpace(e)).Distinct(StringComparer.OrdinalIgnoreCase);

    /// <summary>GET clientes/{id}/acesso_b2b/: the client's e-mails that have no B2B access yet (404 for an unknown client).</summary>
    public static IResult AcessoB2B(HttpContext ctx, Armazem armazem, int clienteId)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        lock (armazem.Trava)
        {
            var cliente = Armazem.Linha(conta.Empresa, "clientes/", clienteId);
            if (cliente == null || ((bool?)cliente["excluido"] ?? false)) return Respostas.Erro(404, "Cliente não encontrado.");
            var comAcesso = Armazem.Lista(conta.Empresa, "acessos_b2b").Where(a => (int)a["cliente_id"] == clienteId).Select(a => (string)a["email"]).ToHashSet(StringComparer.OrdinalIgnoreCase);
            return Respostas.Json(new JObject { ["lista_emails_sem_acesso"] = new JArray(EmailsDoCliente(cliente).Where(e => !comAcesso.Contains(e))) });
        }
    }

    /// <summary>POST clientes/{id}/acesso_b2b/ {emails}: creates B2B access with a new password; {sucesso, senha, dominio_b2b}.</summary>
    public static async Task<IResult> CriarAcessoB2B(HttpContext ctx, Armazem armazem, int clienteId)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        var corpo = await Respostas.LerObjeto(ctx) as JObject;
        lock (armazem.Trava)
        {
            var cliente = Armazem.Linha(conta.Empresa, "clientes/", clienteId);
            if (cliente == null) return Respostas.Erro(404, "Cliente não encontrado.");
            var configuracao = Armazem.Tabela(conta.Empresa, "configuracao_b2b/").Children<JObject>().FirstOrDefault(c => !((bool?)c["excluido"] ?? false));
            var emails = (corpo?["emails"] as JArray ?? new JArray()).Select(e => (string)e).Where(e => !string.IsNullOrWhiteSpace(e)).ToList();
            if (configuracao == null || emails.Count == 0)
                return Respostas.Json(new JObject { ["sucesso"] = false, ["senha"] = "", ["dominio_b2b"] = "" });
            const string letras = "abcdefghjkmnpqrstuvwxyz23456789";
            var senha = new string(Enumerable.Range(0, 8).Select(_ => letras[RandomNumberGenerator.GetInt32(letras.Length)]).ToArray());
            var acessos = Armazem.Lista(conta.Empresa, "acessos_b2b");
            foreach (var email in emails)
                acessos.Add(new JObject { ["cliente_id"] = clienteId, ["email"] = email, ["senha"] = senha, ["data_criacao"] = Armazem.Agora() });
            armazem.Salvar();
            return Respostas.Json(new JObject { ["sucesso"] = true, ["senha"] = senha, ["dominio_b2b"] = $"{configuracao["subdominio"]}.b2b.exemplo.com.br" });
        }
    }

    static bool CnpjValido(string c)
    {
        if (c.Length != 14 || c.Distinct().Count() == 1) return false;
        int Digito(int n)
        {
            var pesos = n == 12 ? new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 } : new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            var resto = Enumerable.Range(0, n).Sum(i => (c[i] - '0') * pesos[i]) % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
        return Digito(12) == c[12] - '0' && Digito(13) == c[13] - '0';
    }

    /// <summary>POST consultar_cliente_por_cnpj_receita/ with the JSON string "cnpj": {erro, mensagem, dados} from the registry table.</summary>
    public static async Task<IResult> ConsultarCnpj(HttpContext ctx, Armazem armazem)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        var corpo = await Respostas.LerObjeto(ctx);
        var cnpj = Regex.Replace(corpo?.Type == JTokenType.String ? (string)corpo : (string)corpo?["cnpj"] ?? "", @"\D", "");
        if (!CnpjValido(cnpj))
            return Respostas.Json(new JObject { ["erro"] = "CNPJ inválido.", ["mensagem"] = "Verifique o CNPJ informado.", ["dados"] = null });
        lock (armazem.Trava)
        {
            var registro = (armazem.Dados["receita"] as JArray ?? new JArray()).Children<JObject>().FirstOrDefault(r => (string)r["cnpj"] == cnpj);
            if (registro == null)
                return Respostas.Json(new JObject { ["erro"] = "CNPJ não encontrado.", ["mensagem"] = "O CNPJ não foi encontrado na Receita Federal. Cadastre o cliente manualmente.", ["dados"] = null });
            var dados = (JObject)registro.DeepClone();
            dados.Remove("cnpj");
            return Respostas.Json(new JObject { ["erro"] = null, ["mensagem"] = null, ["dados"] = dados });
        }
    }

    /// <summary>GET novidades/[?lidas_ate=yyyy-MM-dd HH:mm:ss]: the news page and how many news came after that date.</summary>
    public static IResult Novidades(HttpContext ctx, Armazem armazem)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        DateTime.TryParse(ctx.Request.Query["lidas_ate"], Inv, DateTimeStyles.None, out var lidasAte);
        lock (armazem.Trava)
        {
            var naoLidas = (armazem.Dados["novidades"] as JArray ?? new JArray()).Count(n => Data(n["data_publicacao"]) > lidasAte);
            return Respostas.Json(new JObject { ["url"] = Pedidos.Link(ctx, "novidades.html").Replace("/files/", "/"), ["total_nao_lido"] = naoLidas });
        }
    }

    /// <summary>GET /novidades.html (no auth): the news, newest first.</summary>
    public static IResult PaginaDeNovidades(Armazem armazem)
    {
        var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Novidades</title></head><body><h1>Novidades</h1>");
        lock (armazem.Trava)
            foreach (var n in (armazem.Dados["novidades"] as JArray ?? new JArray()).OrderByDescending(n => Data(n["data_publicacao"])))
                html.Append($"<h2>{WebUtility.HtmlEncode((string)n["titulo"])}</h2><p><small>{Data(n["data_publicacao"]):dd/MM/yyyy}</small></p><p>{WebUtility.HtmlEncode((string)n["texto"])}</p>");
        html.Append("</body></html>");
        return Results.Content(html.ToString(), "text/html; charset=utf-8", Encoding.UTF8);
    }
}
