// Replacement for the app's backend API (a stand-in, not the product's server): the 58 sync lists
// with keyset paging on (ultima_alteracao, id), and the uploads (POST new / PUT changed records).
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Servidor;

/// <summary>A nested list of a record: its JSON key, the key in each child that points at the parent, and its own nested lists.</summary>
public record Aninhado(string Chave, string Fk, params Aninhado[] Filhos);

/// <summary>One sync list: path, whether it is sent whole every time (the app wipes the table), whether the app uploads it.</summary>
public record ModeloSync(string Caminho, bool Completo = false, bool Envia = false, params Aninhado[] Aninhados);

public static class Sincronizacao
{
    static Aninhado[] Contatos(string fk) => new[] {
        new Aninhado("emails", fk), new Aninhado("telefones", fk),
        new Aninhado("contatos", fk, new Aninhado("emails", "ContatoID"), new Aninhado("telefones", "ContatoID")) };

    public const string Enderecos = "enderecos_adicionais/";

    // The same paths, in the same order, as the app's list of synced models.
    public static readonly ModeloSync[] Modelos =
    {
        new("empresa/"), new("colaboradores/", Envia: true), new("informacoes_empresa/"), new("excecao_fiscal/", Completo: true),
        new("clientes_tabela_preco/"),
        new("clientes/", false, true, Contatos("ClienteID").Append(new Aninhado("enderecos_adicionais", "cliente_id")).ToArray()),
        new("colaboradores_clientes/", Envia: true), new("agenda/eventos/", Envia: true),
        new("agenda/roteiros/", false, false, new Aninhado("clientes", "RoteiroId")), new("agenda/recorrencias/"),
        new("clientes/atendimentos/", Envia: true), new("clientes/resultados-atendimentos/"), new("clientes/checkins-checkouts/", Envia: true),
        new("representadas/", false, true, Contatos("RepresentadaID")), new("representantes/", Completo: true), new("ncm/", Completo: true),
        new("variacao/", Envia: true), new("item-variacao/", Envia: true), new("produtos/", Envia: true), new("produto-item-variacao/", Envia: true),
        new("produto-grade-snapshot/", Envia: true), new("tabelas_preco/"), new("produtos_tabelas_preco/", Envia: true),
        new("representadas_clientes/"), new("grades/"), new("transportadoras/", false, false, new Aninhado("telefones", "TransportadoraID")),
        new("campos_custom/", false, false, new Aninhado("itens", "campo_custom_id")), new("configuracao_pedido/"), new("condicoes_pagamento/"),
        new("formas_pagamento/"), new("configuracao_integracao/"), new("configuracao_rentabilidade/"), new("titulos_vencidos/"),
        new("colaboradores_tabela_preco/"), new("categorias/"), new("categorias_clientes/"), new("condicoes_pagamento_clientes/"),
        new("acesso_recurso_beta/"), new("pedidos/tipo/"),
        new("pedidos_online/", false, false, new Aninhado("itens", "pedido_id"), new Aninhado("campos_custom_pedido", "pedido_id"), new Aninhado("atendimentos", "pedido_id")),
        new("imagem_produtos/"), new("url_imagem_produtos/"), new("configuracoes_icms_st/"), new("politicas_comerciais/politica/"),
        new("politicas_comerciais/regra/"), new("configuracoes/"), new("segmentos/"), new("pedidos/historico_status_custom/"),
        new("equipes/", false, false, new Aninhado("usuarios", "equipe_id")), new("tags_de_clientes/"), new("vinculos_de_tags_de_clientes/"),
        new("redes/"), new(Enderecos), new("conta_corrente/"), new("configuracao_b2b/"), new("controle-versao-mobile/"),
        new("motivo-bloqueio-cliente/"), new("campos_custom_cliente/", false, false, new Aninhado("itens", "campo_custom_id")),
    };

    public static int TamanhoDaPagina = 100;

    static DateTime DataDe(JToken linha) =>
        DateTime.TryParse((string)linha["ultima_alteracao"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

    static bool Excluido(JToken linha) => linha["excluido"]?.Type == JTokenType.Boolean && (bool)linha["excluido"];

    /// <summary>GET {path}?ultimo_id=N[&ultima_atualizacao=yyyy-MM-dd HH:mm:ss]: one page of the company's rows after that key.</summary>
    public static IResult Listar(HttpContext ctx, Armazem armazem, ModeloSync modelo)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;

        var q = ctx.Request.Query;
        int.TryParse(q["ultimo_id"], out var ultimoId);
        DateTime? desde = DateTime.TryParse(q["ultima_atualizacao"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
        var primeira = ctx.Request.Headers["PRIMEIRA-SINCRONIZACAO"] == "1";
        var limitar = ctx.Request.Headers["TORBETEC-LIMITAR-REGISTROS"] == "1";

        lock (armazem.Trava)
        {
            IEnumerable<JObject> linhas = Armazem.Tabela(conta.Empresa, modelo.Caminho).Children<JObject>();
            // A beta grant with "colaboradores" goes only to those collaborators.
            linhas = linhas.Where(l => l["colaboradores"] is not JArray ids || ids.Any(i => (int)i == conta.ColaboradorId));
            if (modelo.Completo)
                linhas = linhas.Where(l => !Excluido(l));
            else
            {
                if (primeira) linhas = linhas.Where(l => !Excluido(l));
                linhas = desde == null
                    ? linhas.Where(l => (int)l["id"] > ultimoId)
                    : linhas.Where(l => DataDe(l) > desde || (DataDe(l) == desde && (int)l["id"] > ultimoId));
            }
            var ordenadas = linhas.OrderBy(DataDe).ThenBy(l => (int)l["id"]).ToList();

            var pagina = ordenadas;
            var extras = 0;
            if (limitar && !modelo.Completo && ordenadas.Count > TamanhoDaPagina)
            {
                pagina = ordenadas.Take(TamanhoDaPagina).ToList();
                extras = (ordenadas.Count - TamanhoDaPagina + TamanhoDaPagina - 1) / TamanhoDaPagina;
            }
            ctx.Response.Headers["TORBETEC_REQUISICOES_EXTRAS"] = extras.ToString();
            var resposta = new JArray(pagina.Select(l => Saida(conta.Empresa, modelo, l, null)));
            return Respostas.Json(resposta);
        }
    }

    /// <summary>A row as sent: a copy with every nested list present (the client's additional addresses joined in), optionally with id_local.</summary>
    static JObject Saida(JObject empresa, ModeloSync modelo, JObject linha, int? idLocal)
    {
        var copia = (JObject)linha.DeepClone();
        if (modelo.Caminho == "clientes/")
            copia["enderecos_adicionais"] = new JArray(EnderecosDoCliente(empresa, (int)linha["id"]).Where(e => !Excluido(e)).Select(e => e.DeepClone()));
        Completar(copia, modelo.Aninhados, idLocal);
        return copia;
    }

    static void Completar(JObject linha, Aninhado[] aninhados, int? idLocal)
    {
        if (idLocal != null && linha["id_local"] == null) linha["id_local"] = idLocal;
        foreach (var n in aninhados)
        {
            if (linha[n.Chave] is not JArray filhos) linha[n.Chave] = filhos = new JArray();
            foreach (JObject filho in filhos) Completar(filho, n.Filhos, idLocal == null ? null : (int)filho["id"]);
        }
    }

    static IEnumerable<JObject> EnderecosDoCliente(JObject empresa, int clienteId) =>
        Armazem.Tabela(empresa, Enderecos).Children<JObject>().Where(e => (int?)e["cliente_id"] == clienteId);

    /// <summary>POST {path}: a record created on the phone. Gives server ids to it and its children and returns it with id_local.</summary>
    public static async Task<IResult> Criar(HttpContext ctx, Armazem armazem, ModeloSync modelo)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        if (await Respostas.LerObjeto(ctx) is not JObject postado) return Respostas.Erro(400, "Corpo da requisição inválido.");

        lock (armazem.Trava)
        {
            var tabela = Armazem.Tabela(conta.Empresa, modelo.Caminho);
            var uniqueId = (string)postado["unique_id"];
            // A repeated send (the app retries on 5xx) gets the record stored the first time.
            var repetido = string.IsNullOrEmpty(uniqueId) ? null : tabela.Children<JObject>().FirstOrDefault(l => (string)l["unique_id"] == uniqueId);
            if (repetido != null)
            {
                var saida = Saida(conta.Empresa, modelo, repetido, (int)repetido["id"]);
                saida["id_local"] = (int?)postado["id"] ?? 0;
                return Respostas.Json(saida);
            }

            var (guardado, resposta) = Receber(armazem, postado, null, modelo.Aninhados);
            GuardarEnderecos(conta.Empresa, modelo, guardado);
            tabela.Add(guardado);
            armazem.Salvar();
            return Respostas.Json(resposta);
        }
    }

    /// <summary>PUT {path}{id}/: the changed fields of a record; merges them, bumps ultima_alteracao and returns the whole record.</summary>
    public static async Task<IResult> Alterar(HttpContext ctx, Armazem armazem, ModeloSync modelo, int id)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        if (await Respostas.LerObjeto(ctx) is not JObject postado) return Respostas.Erro(400, "Corpo da requisição inválido.");

        lock (armazem.Trava)
        {
            var tabela = Armazem.Tabela(conta.Empresa, modelo.Caminho);
            var existente = Armazem.Linha(conta.Empresa, modelo.Caminho, id);
            if (existente == null) return Respostas.Erro(404, "Registro não encontrado.");

            postado["id"] = id;
            var atual = Saida(conta.Empresa, modelo, existente, null);
            var (guardado, resposta) = Receber(armazem, postado, atual, modelo.Aninhados);
            GuardarEnderecos(conta.Empresa, modelo, guardado);
            existente.Replace(guardado);
            armazem.Salvar();
            return Respostas.Json(resposta);
        }
    }

    /// <summary>
    /// Merges a posted record into the existing one (or a new one): new id unless it exists, the posted fields,
    /// nested lists replaced by the posted ones. Returns the copy to keep and the reply (with id_local at every level).
    /// </summary>
    static (JObject guardado, JObject resposta) Receber(Armazem armazem, JObject postado, JObject existente, Aninhado[] aninhados)
    {
        var guardado = existente != null ? (JObject)existente.DeepClone() : new JObject();
        var idLocal = (int?)postado["id"] ?? 0;
        foreach (var p in postado.Properties().Where(p => p.Name != "id_local" && aninhados.All(n => n.Chave != p.Name)))
            guardado[p.Name] = Normalizar(p.Value);
        var id = existente != null ? (int)existente["id"] : armazem.NovoId();
        guardado["id"] = id;
        guardado["ultima_alteracao"] = Armazem.Agora();
        guardado["cadastrado_offline"] = false;
        guardado["alterado_offline"] = false;
        guardado["campos_alterados"] = "";
        var resposta = (JObject)guardado.DeepClone();
        resposta["id_local"] = idLocal;

        foreach (var n in aninhados)
        {
            var existentes = existente?[n.Chave] as JArray ?? new JArray();
            if (postado[n.Chave] is JArray filhosPostados)
            {
                var filhosGuardados = new JArray();
                var filhosResposta = new JArray();
                foreach (var filho in filhosPostados.Children<JObject>())
                {
                    var filhoExistente = existentes.Children<JObject>().FirstOrDefault(e => (int?)e["id"] == (int?)filho["id"]);
                    var (g, r) = Receber(armazem, filho, filhoExistente, n.Filhos);
                    g[n.Fk] = id;
                    r[n.Fk] = id;
                    filhosGuardados.Add(g);
                    filhosResposta.Add(r);
                }
                guardado[n.Chave] = filhosGuardados;
                resposta[n.Chave] = filhosResposta;
            }
            else
            {
                guardado[n.Chave] = existentes.DeepClone();
                var copia = (JArray)existentes.DeepClone();
                foreach (JObject filho in copia) Completar(filho, n.Filhos, (int)filho["id"]);
                resposta[n.Chave] = copia;
            }
        }
        return (guardado, resposta);
    }

    static readonly Regex DataPostada = new(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}(:\d{2})?)?$");

    /// <summary>
    /// The app posts dates as "yyyy-MM-dd" (or "yyyy-MM-dd HH:mm:ss" for some fields); they are kept, and sent back,
    /// as "yyyy-MM-ddTHH:mm:ss", the form every model of the app reads whatever converter its field has.
    /// </summary>
    static JToken Normalizar(JToken valor) =>
        valor.Type == JTokenType.String && DataPostada.IsMatch((string)valor)
            && DateTime.TryParse((string)valor, CultureInfo.InvariantCulture, DateTimeStyles.None, out var data)
            ? new JValue(data.ToString(Armazem.FormatoData, CultureInfo.InvariantCulture))
            : valor.DeepClone();

    /// <summary>A client's additional addresses live in their own list (enderecos_adicionais/): move them there.</summary>
    static void GuardarEnderecos(JObject empresa, ModeloSync modelo, JObject cliente)
    {
        if (modelo.Caminho != "clientes/" || cliente["enderecos_adicionais"] is not JArray enderecos) return;
        cliente.Remove("enderecos_adicionais");
        var tabela = Armazem.Tabela(empresa, Enderecos);
        var ids = new HashSet<int>();
        foreach (var endereco in enderecos.Children<JObject>())
        {
            var copia = (JObject)endereco.DeepClone();
            copia.Remove("id_local");
            ids.Add((int)copia["id"]);
            var antigo = tabela.Children<JObject>().FirstOrDefault(e => (int)e["id"] == (int)copia["id"]);
            if (antigo != null) antigo.Replace(copia); else tabela.Add(copia);
        }
        // Addresses left out of the posted list are gone on the phone: they go out as deletions.
        foreach (var antigo in EnderecosDoCliente(empresa, (int)cliente["id"]).Where(e => !ids.Contains((int)e["id"]) && !Excluido(e)))
        {
            antigo["excluido"] = true;
            antigo["ultima_alteracao"] = Armazem.Agora();
        }
    }
}
