// Replacement for the app's backend API (a stand-in, not the product's server): order upload
// (pedidos/), the order PDF, e-mailing an order and the indicators page.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor;

public static class Pedidos
{
    const string Cancelado = "0", Concluido = "2", Faturado = "2";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static bool Excluido(JToken l) => (bool?)l?["excluido"] ?? false;
    static decimal Dec(JToken t) => t == null || t.Type == JTokenType.Null ? 0m
        : t.Type == JTokenType.String ? decimal.TryParse((string)t, NumberStyles.Number, Inv, out var d) ? d : 0m : (decimal)t;

    static IResult Recusa(string tipoErro, string mensagem, JObject extras = null)
    {
        var corpo = new JObject { ["tipo_erro"] = tipoErro, ["Mensagem"] = mensagem };
        if (extras != null) corpo.Merge(extras);
        return Respostas.Json(corpo, 422);
    }

    /// <summary>Open orders of a client: concluded, not invoiced.</summary>
    public static decimal EmAberto(JObject empresa, int clienteId) =>
        Armazem.Tabela(empresa, "pedidos_online/").Children<JObject>()
               .Where(p => (int?)p["cliente_id"] == clienteId && (string)p["status"] == Concluido && (string)p["status_faturamento"] != Faturado)
               .Sum(p => Dec(p["total"]));

    /// <summary>POST pedidos/: checks the order, numbers it per company, keeps it as a PedidoOnline, replies {id, numero}; 422 {tipo_erro, Mensagem} when refused.</summary>
    public static async Task<IResult> Receber(HttpContext ctx, Armazem armazem)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        if (await Respostas.LerObjeto(ctx) is not JObject p) return Respostas.Erro(400, "Corpo da requisição inválido.");

        lock (armazem.Trava)
        {
            var empresa = conta.Empresa;
            var pedidos = Armazem.Tabela(empresa, "pedidos_online/");
            var uniqueId = (string)p["UniqueID"];
            var repetido = string.IsNullOrEmpty(uniqueId) ? null : pedidos.Children<JObject>().FirstOrDefault(x => (string)x["unique_id"] == uniqueId);
            if (repetido != null)
                return Respostas.Json(new JObject { ["id"] = repetido["id"], ["numero"] = repetido["numero"] });

            var status = (string)p["Status"] ?? Concluido;
            var cliente = Armazem.Linha(empresa, "clientes/", (int?)p["ClienteID"] ?? 0);
            if (cliente == null || Excluido(cliente))
                return Recusa("ClienteNaoEncontradoException", "O cliente do pedido não foi encontrado.");
            if (status != Cancelado && ((bool?)cliente["bloqueado"] ?? false))
                return Recusa("PedidoNaoPodeSerGeradoPoisClienteEstaBloqueadoException", $"O cliente {cliente["razao_social"]} está bloqueado e não pode receber pedidos.");
            var representada = Armazem.Linha(empresa, "representadas/", (int?)p["RepresentadaID"] ?? 0);
            if (representada == null || Excluido(representada))
                return Recusa("RepresentadaNaoEncontradaException", "A representada do pedido não foi encontrada.");

            var itens = (p["Itens"] as JArray ?? new JArray()).Children<JObject>().ToList();
            if (status != Cancelado && itens.Count == 0)
                return Recusa("PedidoSemItensException", "Insira no mínimo 1 item no pedido antes de enviar.");
            var produtos = new Dictionary<JObject, JObject>();
            foreach (var item in itens)
            {
                var produto = Armazem.Linha(empresa, "produtos/", (int?)item["ItemProdutoID"] ?? 0);
                if (produto == null || Excluido(produto) || (int?)produto["representada_id"] != (int)representada["id"])
                    return Recusa("ProdutoNaoEncontradoException", $"O produto {item["ItemProdutoID"]} do pedido não foi encontrado.");
                if (Dec(item["ItemQuantidade"]) <= 0)
                    return Recusa("QuantidadeInvalidaException", $"A quantidade do produto {produto["codigo"]} deve ser maior que zero.");
                produtos[item] = produto;
            }

            var controlaEstoque = ((bool?)representada["controlar_estoque"] ?? false);
            var bloqueiaSemEstoque = controlaEstoque && Armazem.Tabela(empresa, "configuracao_integracao/").Children<JObject>()
                                                                .Any(c => (bool?)c["bloquear_produtos_sem_estoque"] ?? false);
            var quantidades = itens.GroupBy(i => produtos[i]).ToDictionary(g => g.Key, g => g.Sum(i => Dec(i["ItemQuantidade"])));
            if (status == Concluido && bloqueiaSemEstoque)
            {
                var semEstoque = new JObject();
                foreach (var (produto, quantidade) in quantidades)
                    if (Dec(produto["saldo_estoque"]) < quantidade)
                        semEstoque[((int)produto["id"]).ToString()] = Dec(produto["saldo_estoque"]);
                if (semEstoque.Count > 0)
                    return Recusa("ProdutosSemEstoqueNecessarioException", "Há produtos sem estoque suficiente para o pedido.", new JObject { ["produtos_sem_estoque"] = semEstoque });
            }

            var total = itens.Sum(i => TotalDoItem(i, produtos[i])) + Dec(p["ValorFrete"]);
            var condicao = Armazem.Linha(empresa, "condicoes_pagamento/", (int?)p["CondicaoPagamentoID"] ?? 0);
            var limite = empresa["limites_credito"]?.Children<JObject>().FirstOrDefault(l => (int)l["cliente_id"] == (int)cliente["id"]);
            if (status == Concluido && condicao != null && ((bool?)condicao["considerar_limite_credito"] ?? false) && limite != null)
            {
                var disponivel = Dec(limite["limite_total"]) - EmAberto(empresa, (int)cliente["id"]);
                if (total > disponivel)
                    return Recusa("LimiteDeCreditoIndisponivelException",
                        $"O limite de crédito disponível do cliente ({disponivel.ToString("N2", new CultureInfo("pt-BR"))}) não cobre o pedido.");
            }

            var id = armazem.NovoId();
            var numero = (int)empresa["proximo_numero_pedido"];
            empresa["proximo_numero_pedido"] = numero + 1;
            var agora = Armazem.Agora();
            var contato = ((JArray)cliente["contatos"])?.Children<JObject>().FirstOrDefault(c => (int?)c["id"] == (int?)p["ContatoID"]);
            var transportadora = Armazem.Linha(empresa, "transportadoras/", (int?)p["TransportadoraID"] ?? 0);
            var endereco = Armazem.Linha(empresa, Sincronizacao.Enderecos, (int?)p["EnderecoEntregaId"] ?? 0);
            if ((int?)endereco?["cliente_id"] != (int)cliente["id"]) endereco = null;

            var pedido = new JObject
            {
                ["id"] = id, ["id_online"] = id, ["numero"] = numero, ["numero_online"] = numero, ["unique_id"] = uniqueId,
                ["ultima_alteracao"] = agora, ["status"] = status, ["etapa"] = (int?)p["EtapaId"] ?? 0, ["total"] = total,
                ["data_criacao"] = DataDe(p["DataCriacao"]) ?? agora, ["data_emissao"] = DataDe(p["DataEmissao"]) ?? agora,
                ["pedido_origem_id"] = p["PedidoOrigemId"], ["empresa_id"] = conta.EmpresaId, ["criador_id"] = (int?)p["CriadorID"] ?? conta.ColaboradorId,
                ["cliente_id"] = cliente["id"], ["cliente_razao_social"] = cliente["razao_social"], ["cliente_nome_fantasia"] = cliente["nome_fantasia"],
                ["cliente_cnpj"] = cliente["cnpj"], ["cliente_inscricao_estadual"] = cliente["inscricao_estadual"], ["cliente_suframa"] = cliente["suframa"],
                ["cliente_rua"] = cliente["rua"], ["cliente_numero"] = cliente["numero"], ["cliente_complemento"] = cliente["complemento"],
                ["cliente_cep"] = cliente["cep"], ["cliente_bairro"] = cliente["bairro"], ["cliente_cidade"] = cliente["cidade"], ["cliente_estado"] = cliente["estado"],
                ["endereco_entrega_id"] = endereco?["id"], ["endereco_entrega_endereco"] = endereco?["endereco"], ["endereco_entrega_numero"] = endereco?["numero"],
                ["endereco_entrega_complemento"] = endereco?["complemento"], ["endereco_entrega_bairro"] = endereco?["bairro"],
                ["endereco_entrega_cidade"] = endereco?["cidade"], ["endereco_entrega_estado"] = endereco?["estado"], ["endereco_entrega_cep"] = endereco?["cep"],
                ["representada_id"] = representada["id"], ["representada_razao_social"] = representada["razao_social"],
                ["representada_nome_fantasia"] = representada["nome_fantasia"], ["representada_comissao"] = representada["comissao"],
                ["tipo_pedido_id"] = p["TipoPedidoId"], ["condicao_pagamento"] = (string)p["CondicaoPagamento"] ?? (string)condicao?["nome"],
                ["cond_pagamento_id"] = (int?)p["CondicaoPagamentoID"] ?? 0, ["forma_pagamento_id"] = (int?)p["FormaPagamentoID"] ?? 0,
                ["contato_id"] = (int?)p["ContatoID"] ?? 0, ["contato_nome"] = contato?["nome"],
                ["transportadora_id"] = (int?)p["TransportadoraID"] ?? 0, ["transportadora_nome"] = transportadora?["nome"],
                ["informacoes_adicionais"] = p["InformacoesAdicionais"], ["enviado_representada"] = false, ["status_faturamento"] = "0",
                ["politica_pedido_json"] = (p["PoliticaPedido"] ?? new JArray()).ToString(Formatting.None), ["valor_frete"] = p["ValorFrete"],
                ["cadastrado_offline"] = false, ["alterado_offline"] = false, ["campos_alterados"] = "",
            };

            var itensOnline = new JArray();
            var ordem = 1;
            foreach (var item in itens)
            {
                var produto = produtos[item];
                itensOnline.Add(new JObject
                {
                    ["id"] = armazem.NovoId(), ["pedido_id"] = id, ["empresa_id"] = conta.EmpresaId, ["ordem"] = ordem++, ["excluido"] = false,
                    ["produto_id"] = produto["id"], ["quantidade"] = Dec(item["ItemQuantidade"]), ["preco_final"] = Dec(item["ItemPrecoFinal"]),
                    ["descontos_integracao"] = string.Join("|", (item["ItemListaDescontos"] as JArray ?? new JArray()).Select(d => Dec(d).ToString("G29", Inv))),
                    ["cotacao_moeda"] = Dec(item["ItemCotacaoMoeda"]), ["tabela_preco_id"] = (int?)item["ItemTabelaPrecoId"] ?? 0,
                    ["st"] = item["ItemST"], ["configuracao_icms_st_id"] = item["ItemConfiguracaoICMSSTID"],
                    ["informacoes_adicionais"] = item["ItemInformacoesAdicionais"], ["quantidade_grade_string"] = item["ItemQtdGradeString"],
                    ["grupo_grades"] = item["GrupoGrades"], ["produto_grade_snapshot_id"] = item["ItemProdutoGradeSnapshotID"],
                    ["valor_frete_unitario"] = item["ItemValorFreteUnitario"],
                    ["regras_item_pedido"] = RegrasDoItem(empresa, item, true), ["regras_item_pedido_politicas"] = RegrasDoItem(empresa, item, false),
                    ["produto_codigo"] = produto["codigo"], ["produto_nome"] = produto["nome"], ["produto_preco_tabela"] = produto["preco_tabela"],
                    ["produto_preco_tabela_padrao"] = produto["preco_tabela"], ["produto_comissao"] = produto["comissao"], ["unidade"] = produto["unidade"],
                    ["produto_ipi"] = produto["ipi"], ["produto_tipo_ipi"] = produto["tipo_ipi"], ["produto_peso_bruto"] = produto["peso_bruto"],
                    ["moeda"] = produto["moeda"], ["preco_minimo"] = produto["preco_minimo"], ["produto_tipo"] = produto["tipo"],
                    ["produto_nome_grade"] = produto["nome_grade"], ["produto_agregador_id"] = produto["produto_agregador_id"],
                    ["produto_precos_especificos"] = (bool?)produto["precos_especificos"] ?? false, ["produto_multiplo"] = produto["multiplo"],
                    ["produto_altura"] = produto["altura"], ["produto_largura"] = produto["largura"], ["produto_comprimento"] = produto["comprimento"],
                    ["produto_peso_dimensoes_unitario"] = produto["peso_dimensoes_unitario"],
                });
            }
            pedido["itens"] = itensOnline;
            pedido["campos_custom_pedido"] = CamposCustom(armazem, empresa, p["CamposCustomizados"] as JObject, id, conta.EmpresaId);
            pedido["atendimentos"] = new JArray((p["AtendimentoIds"] as JArray ?? new JArray()).Select(a => new JObject
            {
                ["id"] = armazem.NovoId(), ["atendimento_id"] = a, ["pedido_id"] = id, ["empresa_id"] = conta.EmpresaId,
                ["data_criacao"] = agora, ["excluido"] = false,
            }));
            pedidos.Add(pedido);

            // A concluded order takes the items out of the represented company's stock.
            if (status == Concluido && controlaEstoque)
                foreach (var (produto, quantidade) in quantidades)
                {
                    produto["saldo_estoque"] = Dec(produto["saldo_estoque"]) - quantidade;
                    produto["ultima_alteracao"] = agora;
                }
            armazem.Salvar();
            return Respostas.Json(new JObject { ["id"] = id, ["numero"] = numero });
        }
    }

    /// <summary>
    /// The item's total as the phone works it out: the price plus the unit IPI (an amount for type "V", else a percentage
    /// of the price) plus the ST (a percentage of price, IPI and unit freight), times the quantity, rounded to cents.
    /// </summary>
    static decimal TotalDoItem(JObject item, JObject produto)
    {
        var preco = Dec(item["ItemPrecoFinal"]);
        var ipi = (string)produto["tipo_ipi"] == "V" ? Dec(produto["ipi"]) : preco * Dec(produto["ipi"]) / 100;
        var st = (preco + ipi + Dec(item["ItemValorFreteUnitario"])) * Dec(item["ItemST"]) / 100;
        return Math.Round((preco + ipi + st) * Dec(item["ItemQuantidade"]), 2, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// The item's applied rules as the phone sent them (one list of promotions and policies), split back by the rule's
    /// policy: those of a promotion (promocao) and the others.
    /// </summary>
    static JArray RegrasDoItem(JObject empresa, JObject item, bool promocao) =>
        new((item["ItemRegrasPromocionaisEPoliticasAplicadas"] as JArray ?? new JArray()).Children<JObject>().Where(r =>
        {
            var regra = Armazem.Linha(empresa, "politicas_comerciais/regra/", (int?)r["regra_id"] ?? 0);
            var politica = Armazem.Linha(empresa, "politicas_comerciais/politica/", (int?)regra?["politica_id"] ?? 0);
            return ((bool?)politica?["promocao"] ?? false) == promocao;
        }).Select(r => r.DeepClone()));

    static string DataDe(JToken valor) =>
        DateTime.TryParse((string)valor, Inv, DateTimeStyles.None, out var d) ? d.ToString(Armazem.FormatoData, Inv) : null;

    /// <summary>"campo_custom_{id}": value (list fields: the chosen item id, or an array of them for multiple choice).</summary>
    static JArray CamposCustom(Armazem armazem, JObject empresa, JObject campos, int pedidoId, int empresaId)
    {
        var linhas = new JArray();
        foreach (var campo in campos?.Properties() ?? Enumerable.Empty<JProperty>())
        {
            if (!int.TryParse(campo.Name.Replace("campo_custom_", ""), out var campoId)) continue;
            var definicao = Armazem.Linha(empresa, "campos_custom/", campoId);
            var itensDaLista = (definicao?["itens"] as JArray)?.Select(i => (int)i["id"]).ToHashSet() ?? new HashSet<int>();
            var valores = campo.Value is JArray lista ? lista.ToList() : new List<JToken> { campo.Value };
            foreach (var valor in valores)
            {
                var linha = new JObject { ["id"] = armazem.NovoId(), ["pedido_id"] = pedidoId, ["campo_custom_id"] = campoId, ["empresa_id"] = empresaId, ["excluido"] = false };
                if (valor.Type == JTokenType.Integer && itensDaLista.Contains((int)valor)) linha["item_lista"] = valor;
                else
                {
                    linha["valor_texto"] = valor.ToString();
                    if (decimal.TryParse(valor.ToString(), NumberStyles.Number, Inv, out var numero)) linha["valor_decimal"] = numero;
                }
                linhas.Add(linha);
            }
        }
        return linhas;
    }

    /// <summary>POST pedidos/pdf/: renders the posted ModeloPedidoPDF into a PDF kept under a token; replies {link}.</summary>
    public static async Task<IResult> Pdf(HttpContext ctx, Armazem armazem)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        if (await Respostas.LerObjeto(ctx) is not JObject m) return Respostas.Erro(400, "Corpo da requisição inválido.");

        var brl = new CultureInfo("pt-BR");
        var linhas = new List<string>
        {
            $"{conta.Empresa["tabelas"]?["empresa/"]?.First?["empresa"]}",
            $"Pedido nº {m["numero"]}   Emissão: {m["data_emissao"]}   Status: {m["status"]}",
            $"Cliente: {m["cliente"]?["razao_social"]} ({m["cliente"]?["nome_fantasia"]})  CNPJ/CPF: {m["cliente"]?["cnpj"]}",
            $"Endereço: {m["cliente"]?["rua"]}, {m["cliente"]?["numero"]} - {m["cliente"]?["bairro"]} - {m["cliente"]?["cidade"]}/{m["cliente"]?["sigla_estado"]}",
            $"Vendedor: {m["criador"]}   Contato: {m["contato_nome"]}   Tipo: {m["tipo_pedido"]}",
            $"Condição de pagamento: {m["condicao_pagamento"]}   Transportadora: {(m["transportadora"] as JObject)?["nome"]}",
            "",
            "Código      Produto                                  Qtde      Preço     Subtotal",
        };
        foreach (var item in (m["itens"] as JArray ?? new JArray()).Children<JObject>())
        {
            var qtde = Dec(item["quantidade"]); var preco = Dec(item["preco_final"]);
            linhas.Add($"{item["produto_codigo"],-11} {Truncar((string)item["produto_nome"], 40),-40} {qtde.ToString("N2", brl),8} {preco.ToString("N2", brl),10} {(qtde * preco).ToString("N2", brl),12}");
        }
        linhas.Add("");
        linhas.Add($"Total em produtos: {Dec(m["total_em_produtos"]).ToString("N2", brl)}   Frete: {Dec(m["valor_frete"]).ToString("N2", brl)}   Total: {Dec(m["total"]).ToString("N2", brl)}");
        if (!string.IsNullOrWhiteSpace((string)m["informacoes_adicionais"])) linhas.Add($"Observações: {m["informacoes_adicionais"]}");

        var token = Guid.NewGuid().ToString("N");
        File.WriteAllBytes(Path.Combine(armazem.PastaArquivos, token + ".pdf"), PdfSimples.Gerar($"Pedido {m["numero"]}", linhas));
        return Respostas.Json(new JObject { ["link"] = Link(ctx, token + ".pdf") });
    }

    static string Truncar(string s, int n) => s == null ? "" : s.Length <= n ? s : s.Substring(0, n);

    public static string Link(HttpContext ctx, string arquivo) => $"{ctx.Request.Scheme}://{ctx.Request.Host}/files/{arquivo}";

    /// <summary>POST enviar_email_pedido/ {to[], subject, message, signature, OnlineId}: sends the online order to the addresses; replies {emails_nao_enviados}.</summary>
    public static async Task<IResult> EnviarEmail(HttpContext ctx, Armazem armazem)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return erro;
        if (await Respostas.LerObjeto(ctx) is not JObject m) return Respostas.Erro(400, "Corpo da requisição inválido.");

        lock (armazem.Trava)
        {
            var pedido = Armazem.Linha(conta.Empresa, "pedidos_online/", (int?)m["OnlineId"] ?? 0);
            if (pedido == null) return Respostas.Erro(400, "O pedido não foi encontrado no servidor.");
            var formato = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
            var destinos = (m["to"] as JArray ?? new JArray()).Select(t => ((string)t ?? "").Trim()).ToList();
            var naoEnviados = destinos.Where(e => !formato.IsMatch(e)).ToList();
            Armazem.Lista(conta.Empresa, "emails_enviados").Add(new JObject
            {
                ["pedido_id"] = pedido["id"], ["para"] = new JArray(destinos.Except(naoEnviados)), ["assunto"] = m["subject"],
                ["mensagem"] = m["message"], ["assinatura"] = m["signature"], ["data"] = Armazem.Agora(), ["colaborador_id"] = conta.ColaboradorId,
            });
            armazem.Salvar();
            return Respostas.Json(new JObject { ["emails_nao_enviados"] = new JArray(naoEnviados) });
        }
    }

    /// <summary>GET indicadores-mobile: HTML with the concluded orders per month (the user's own, or everyone's for an administrator).</summary>
    public static IResult Indicadores(HttpContext ctx, Armazem armazem)
    {
        var conta = Acesso.Autenticar(ctx, armazem, out var erro);
        if (conta == null) return Results.Content("<html><body><p>Acesso negado.</p></body></html>", "text/html; charset=utf-8", Encoding.UTF8, 400);

        var brl = new CultureInfo("pt-BR");
        var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Indicadores</title></head><body>");
        lock (armazem.Trava)
        {
            var meses = Armazem.Tabela(conta.Empresa, "pedidos_online/").Children<JObject>()
                .Where(p => (string)p["status"] == Concluido && (conta.Administrador || (int?)p["criador_id"] == conta.ColaboradorId))
                .GroupBy(p => ((string)p["data_emissao"] ?? "").PadRight(7).Substring(0, 7))
                .OrderByDescending(g => g.Key);
            html.Append($"<h1>Indicadores de vendas</h1><p>{WebUtility.HtmlEncode((string)conta.Colaborador["nome"])}</p>");
            html.Append("<table border=\"1\"><tr><th>Mês</th><th>Pedidos</th><th>Total</th></tr>");
            foreach (var mes in meses)
                html.Append($"<tr><td>{mes.Key}</td><td>{mes.Count()}</td><td>R$ {mes.Sum(p => Dec(p["total"])).ToString("N2", brl)}</td></tr>");
            html.Append("</table></body></html>");
        }
        return Results.Content(html.ToString(), "text/html; charset=utf-8", Encoding.UTF8);
    }
}
