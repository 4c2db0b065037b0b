// Orders from the order screen on: discounts in bulk against the payment condition's minimum, budget, order, send
// online and "enviar todos", viewing an order (item detail, PDF, e-mail, duplicate), online orders with their status
// history and the online item detail, and cancelling an order with the visit result. Each test runs on the device
// from the order list and checks where the result lands (phone DB, server data, screen).
using System.Text.Json;
using SQLite;
using Xunit;

namespace App.Tests;

public class PedidosEnvioTests : IClassFixture<Compartilhado>
{
    readonly Compartilhado fix;
    public PedidosEnvioTests(Compartilhado fix) => this.fix = fix;

    [Table("pedidos_pedido")]
    class Pedido
    {
        [Column("id")] public int Id { get; set; }
        [Column("status")] public string Status { get; set; }
        [Column("unique_id")] public string UniqueId { get; set; }
        [Column("id_online")] public int IdOnline { get; set; }
        [Column("numero_online")] public int NumeroOnline { get; set; }
        [Column("cond_pagamento_id")] public int CondicaoPagamentoId { get; set; }
    }

    [Table("pedidos_itempedido")]
    class Item
    {
        [Column("pedido_id")] public int PedidoId { get; set; }
        [Column("descontos_integracao")] public string Descontos { get; set; }
        [Column("preco_final")] public double PrecoFinal { get; set; }
    }

    [Table("clientes_atendimento")]
    class Atendimento
    {
        [Column("id")] public int Id { get; set; }
        [Column("resultado_id")] public int? ResultadoId { get; set; }
    }

    /// <summary>From the order list: a new order for Mercado Central, with the catalogue's rows tapped (a tap each).</summary>
    static string[] NovoPedido(params int[] produtos) =>
        new[] { "tocar fabNovaTarefa", "item listView 2", "tocar botaoFixoCriarPedido", "tocar botaoProdutos" }
            .Concat(produtos.Select(p => $"tocarnoitem listagem {p} ivBotaoAdicionar")).Append("menu catalogo_salvar").ToArray();

    /// <summary>On the order screen: the payment condition picked by its name in the picker.</summary>
    async Task Condicao(Ambiente amb, string nome)
    {
        await amb.Comandos("tocar seletorCondicaoDePagamento/0/0/0", "tela");
        await amb.Comandos($"tocarnoitem rv_lista_dados {amb.Posicao(nome)} radioButton_itemListaSelecionarFiltrar_selecao", "esperar 1");
    }

    [Fact]
    public async Task DescontoEmLote_BarradoAbaixoDoMinimoDaCondicao_AplicadoAcima()
    {
        using var amb = await fix.Aparelho("vendedor");
        await amb.Comandos(NovoPedido(Enumerable.Repeat(3, 12).ToArray()));   // 12 x Café torrado 1 kg
        await Condicao(amb, "30/60/90 dias");
        await amb.Comandos("tocar edicaoPedidosEditarDescontoEAcrescimosButton", "tocar descontosDoVendedor", "digitar valor 20", "menu salvar", "tela");
        Assert.Contains("valor mínimo do pedido para a condição de pagamento 30/60/90 dias é R$ 300,00", amb.UltimaTela);
        await amb.Comandos("botao positivo", "digitar valor[0] 5", "menu salvar");
        await amb.NaTela("EdicaoPedido");
        var pedido = Assert.Single(amb.NoAparelho<Pedido>("select * from pedidos_pedido"));
        Assert.Equal(51, pedido.CondicaoPagamentoId);
        var item = Assert.Single(amb.NoAparelho<Item>("select * from pedidos_itempedido where pedido_id = ?", pedido.Id));
        Assert.Equal("5", item.Descontos);
        Assert.Equal(27.40, item.PrecoFinal, 2);
        amb.SemQuebra();
    }

    [Fact]
    public async Task Orcamento_Pedido_EnviarOnline_E_EnviarTodos_NumeradosPeloServidor()
    {
        using var amb = await fix.Aparelho("vendedor", TimeSpan.FromMinutes(4));
        // a budget of Café torrado 500 g (IPI 5%, ST 8.5%) saved, reopened, given the rep's 3%, made an order and sent
        // online from its menu: 18.90, policy 5% -> 17.96, rep 3% -> 17.42; with IPI and ST 17.42 x 1.05 x 1.085 = 19.85
        await amb.Comandos(NovoPedido(4).Append("menu acao_menu_salvar").Append("tela").ToArray());
        await amb.Comandos($"item list_view {amb.Posicao("\"Orçamento\"")}");
        await Condicao(amb, "À vista");
        await amb.Comandos("tocar edicaoPedidosEditarDescontoEAcrescimosButton", "tocar descontosDoVendedor", "digitar valor 3", "menu salvar");
        await amb.Comandos("menu acao_menu_gerar_pedido", "botao positivo", "menu acao_menu_enviar_online");
        await amb.NaTela("ModoVisualizacaoPedido");
        const string Total = "tv_valor_total_pedido TextView \"19,85\"", Preco = "ValorTotalItemPedido TextView \"R$ 17,42\"";
        Assert.Contains(Total, amb.UltimaTela);
        Assert.Contains(Preco, amb.UltimaTela);
        await amb.Comandos("voltar");
        // two more orders left unsent, then "Enviar todos" from the NÃO ENVIADOS tab
        for (var i = 0; i < 2; i++)
        {
            await amb.Comandos(NovoPedido(0));
            await Condicao(amb, "À vista");
            await amb.Comandos("menu acao_menu_gerar_pedido", "botao positivo", "voltar", "esperar 1");
        }
        await amb.Comandos("tocar \"NÃO ENVIADOS\"", "esperar 1", "tocar text_acao", "tela");
        Assert.Contains("enviar os 2 pedidos", amb.UltimaTela);
        await amb.Comandos("botao positivo");
        Assert.True(await amb.EsperarAte(() => amb.NoAparelho<Pedido>("select * from pedidos_pedido").All(p => p.IdOnline > 0)), amb.Fim);

        var noAparelho = amb.NoAparelho<Pedido>("select * from pedidos_pedido");
        Assert.Equal(3, noAparelho.Count);
        var noServidor = amb.NoServidor("pedidos_online/");
        foreach (var p in noAparelho)
        {
            var online = Assert.Single(noServidor, o => o.GetProperty("unique_id").GetString() == p.UniqueId);
            Assert.Equal(online.GetProperty("id").GetInt32(), p.IdOnline);
            Assert.Equal(online.GetProperty("numero").GetInt32(), p.NumeroOnline);
        }
        Assert.Equal(3, noAparelho.Select(p => p.NumeroOnline).Distinct().Count());

        // the next sync brings the first order back from the server as it was sent: same total and item price
        var enviado = noAparelho.MinBy(p => p.Id);
        await amb.DoMenu("Sincronizar");
        Assert.True(await amb.EsperarAte(() => amb.NoAparelho<Pedido>("select * from pedidos_pedidoonline where id = ?", enviado.IdOnline).Count == 1), amb.Fim);
        await amb.Comandos("tocar \"TODOS\"", "esperar 1", "tela");
        Assert.Matches($"Pedido #{enviado.NumeroOnline}\"[^\n]*Valor TextView \"19,85\"", amb.UltimaTela);
        await amb.Comandos($"item list_view {amb.Posicao($"Pedido #{enviado.NumeroOnline}\"")}", "esperar", "tela");
        await amb.NaTela("ModoVisualizacaoPedido");
        Assert.Contains(Total, amb.UltimaTela);
        Assert.Contains(Preco, amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact]
    public async Task Visualizacao_DetalheDoItem_Pdf_Email_Duplicar()
    {
        using var amb = await fix.Aparelho("vendedor");
        await amb.Comandos("tela");
        await amb.Comandos($"item list_view {amb.Posicao("Empório da Serra")}");
        await amb.NaTela("ModoVisualizacaoPedido");
        await amb.Comandos("item itens_do_pedido_recyclerview 1");
        await amb.NaTela("DetalheItemOrcamento");
        Assert.Contains("txt_valor_total TextView \"R$ 52,00\"", amb.UltimaTela);
        await amb.Comandos("voltar", "menu menu_gerarPdf", "esperar 1");
        Assert.Contains("» [Leitor de PDF] abrir content://", amb.Saida);
        // e-mail: first with no address chosen (the app's message), then to the customer's address
        await amb.Comandos("menu menu_enviar_email", "menu action_salvar", "tela");
        Assert.Contains("Nenhum e-mail selecionado", amb.UltimaTela);
        await amb.Comandos("botao positivo", "tocar \"emporio@serra.com.br\"", "menu action_salvar");
        await amb.NaTela("ModoVisualizacaoPedido");
        Assert.Contains(EmailsEnviados(amb), e => e.GetProperty("pedido_id").GetInt32() == 950
            && e.GetProperty("para").EnumerateArray().Any(p => p.GetString() == "emporio@serra.com.br"));
        await amb.Comandos("menu menu_duplicar_pedido");
        await amb.NaTela("EdicaoPedido");
        Assert.Contains("» Toast: Pedido duplicado", amb.Saida);
        amb.SemQuebra();
    }

    [Fact]
    public async Task Email_DeUmPedidoNaoEnviado_VemComOEmailDoVendedorMarcado()
    {
        using var amb = await fix.Aparelho("vendedor");
        // a first quote saved, then the second (id 2, not sent) by e-mail: the rep's own address comes checked
        await amb.Comandos(NovoPedido(0).Append("menu acao_menu_salvar").ToArray());
        await amb.Comandos(NovoPedido(0).Append("menu acao_menu_enviar_email").Append("tela").ToArray());
        await amb.NaTela("EnvioPedido");
        Assert.Contains("CheckBox \"vendedor@exemplo.com.br\" [marcado]", amb.UltimaTela);
        amb.SemQuebra();
    }

    static List<JsonElement> EmailsEnviados(Ambiente amb)
    {
        using var json = JsonDocument.Parse(File.ReadAllText(amb.ArquivoServidor));
        return json.RootElement.GetProperty("empresas")[0].GetProperty("emails_enviados").EnumerateArray().Select(e => e.Clone()).ToList();
    }

    [Fact]
    public async Task PedidoOnline_NaListaComHistoricoDeStatus_E_NovoDetalheDoItem()
    {
        using (var amb = await fix.Aparelho("vendedor"))
        {
            await amb.Comandos("tela");
            Assert.Contains("NomeHistoricoStatusPedido TextView \"Despachado\" | NumeroPedido TextView \"Pedido #1\"", amb.UltimaTela);
            await amb.Comandos($"item list_view {amb.Posicao("Empório da Serra")}", "tocar statusCustomLayout", "tela");
            Assert.Contains("Histórico de status", amb.UltimaTela);
            Assert.Contains("\"Separação iniciada no depósito\" | txt_historico_pedido_status TextView \"Em separação\"", amb.UltimaTela);
            amb.SemQuebra();
        }
        // the administrator has the beta "Nova tela de detalhe item orçamento": the order from the customer's Pedidos tab
        using var adm = await fix.Aparelho("admin");
        await adm.Comandos("item rv_menu_lista_de_itens 1", "tela");
        await adm.Comandos($"item listView {adm.Posicao("Empório da Serra")}", "item tabs 3", "item recyclerView 0", "esperar 1", "item itens_do_pedido_recyclerview 1", "esperar 1");
        await adm.NaTela("DetalheItemOnlineActivity");
        Assert.Contains("tvInfoAdicionaisEnd TextView \"Entregar junto com o café\"", adm.UltimaTela);
        Assert.Contains("tvSubtotalEnd TextView \"R$ 52,00\"", adm.UltimaTela);
    }

    [Fact]
    public async Task Cancelar_RegistraResultadoDoAtendimento_E_SincronizacaoEnvia()
    {
        using var amb = await fix.Aparelho("vendedor");
        await amb.Comandos(NovoPedido(0).Append("menu acao_menu_salvar").Append("tela").ToArray());
        await amb.Comandos($"item list_view {amb.Posicao("\"Orçamento\"")}", "menu acao_menu_cancelar", "esperar 1", "item resultado 3", "tela");
        Assert.True(amb.UltimaTela.Contains("resultado AppCompatAutoCompleteTextView \"Responsável ausente\""), amb.Fim);
        await amb.Comandos("menu itemSalvar");
        await amb.NaTela("ListagemPedidos2");
        var pedido = Assert.Single(amb.NoAparelho<Pedido>("select * from pedidos_pedido"));
        Assert.Equal("0", pedido.Status);
        var atendimento = Assert.Single(amb.NoAparelho<Atendimento>(
            "select a.* from clientes_atendimento a join clientes_atendimentopedido ap on ap.atendimento_id = a.id where ap.pedido_id = ?", pedido.Id));
        Assert.Equal(196, atendimento.ResultadoId);
        // the side menu's sync sends both: the order as cancelled, the visit with its result
        await amb.Comandos("tocar toolBar", "item rv_menu_lista_de_itens 14");
        Assert.True(await amb.EsperarAte(() => amb.NoServidor("pedidos_online/")?.Any(p => p.GetProperty("unique_id").GetString() == pedido.UniqueId) == true), amb.Fim);
        Assert.Equal("0", amb.NoServidor("pedidos_online/").Single(p => p.GetProperty("unique_id").GetString() == pedido.UniqueId).GetProperty("status").GetString());
        Assert.True(await amb.EsperarAte(() => amb.NoServidor("clientes/atendimentos/")?.Any(a => a.TryGetProperty("resultado_id", out var r) && r.ValueKind == JsonValueKind.Number && r.GetInt32() == 196) == true), amb.Fim);
        amb.SemQuebra();
    }
}
