// The order jobs, as a rep walks them on the device from the app's start: the order lists (tabs, search, the
// unsent badge), a new order and its edit, items from the catalogue with their totals, and grid items (colour/size
// grid and variation grid). Orders are made on the phone only (never sent), so the shared server is only read.
using System.Text.Json.Nodes;
using SQLite;
using Xunit;

namespace App.Tests;

public class PedidosTests : IClassFixture<Compartilhado>
{
    const int Limite = 120_000;
    const string MercadoCentral = "33.000.167/0001-01";   // customer 100, price table "Tabela Sul 2026"
    readonly Compartilhado fix;

    public PedidosTests(Compartilhado fix) => this.fix = fix;

    [Table("pedidos_pedido")]
    class Pedido
    {
        [Column("id")] public int Id { get; set; }
        [Column("cliente_id")] public int ClienteId { get; set; }
        [Column("cond_pagamento_id")] public int? CondicaoId { get; set; }
        [Column("transportadora_id")] public int? TransportadoraId { get; set; }
        [Column("total")] public decimal Total { get; set; }
    }

    [Table("pedidos_itempedido")]
    class Item
    {
        [Column("produto_codigo")] public string Codigo { get; set; }
        [Column("quantidade")] public decimal Quantidade { get; set; }
        [Column("preco_final")] public decimal PrecoFinal { get; set; }
        [Column("tabela_preco_id")] public int? TabelaId { get; set; }
        [Column("quantidade_grade_string")] public string Grade { get; set; }
        [Column("produto_agregador_id")] public int? AgregadorId { get; set; }
        [Column("descontos_integracao")] public string Descontos { get; set; }
    }

    [Table("pedidos_campocustompedido")]
    class CampoCustom
    {
        [Column("campo_custom_id")] public int CampoId { get; set; }
        [Column("valor_texto")] public string Texto { get; set; }
        [Column("item_lista_id")] public int? ItemListaId { get; set; }
    }

    static List<Item> Itens(Ambiente amb) => amb.NoAparelho<Item>("select * from pedidos_itempedido where excluido = 0 order by ordem");

    /// <summary>The rep's way to a new order (check-in/out is on for him): the list's add button, the customer, "Criar pedido".</summary>
    static async Task NovoPedidoDoVendedor(Ambiente amb)
    {
        await amb.NaTela("ListagemPedidos2");
        await amb.Comandos("tocar fabNovaTarefa", "tela");
        await amb.Comandos($"item listView {amb.Posicao(MercadoCentral)}", "tocar botaoFixoCriarPedido", "tela");
        await amb.NaTela("EdicaoPedido");
    }

    /// <summary>Opens the catalogue's item editor of a product (by its code) and types the quantity, then saves it.</summary>
    static async Task ItemDoCatalogo(Ambiente amb, string codigo, string quantidade, params string[] mais)
    {
        await amb.Comandos("tela");
        await amb.Comandos(new[] { $"tocarnoitem listagem {amb.Posicao(codigo)} layoutPrincipal", $"digitar inputTextQuantidade1 {quantidade}" }
            .Concat(mais).Append("menu botao_salvar").Append("tela").ToArray());
        await amb.NaTela("CatalogoProdutos");
    }

    [Fact(Timeout = Limite)]
    public async Task Lista_nova_do_administrador_abas_pesquisa_e_badge_dos_nao_enviados()
    {
        using var amb = await fix.Aparelho("admin");
        await amb.NaTela("ListagemPedidosActivity");
        Assert.Contains("\"NÃO ENVIADOS\"", amb.UltimaTela);

        // The custom-field selectors (beta) show on every opening of a new quote: two left, then the third, for
        // Mercado Central with "Período de entrega" Tarde, saved without sending.
        for (var i = 0; i < 3; i++)
        {
            await amb.Comandos(i > 0 ? "voltar" : "tela", "tocar fabNovaTarefa", "tela");
            Assert.Contains("(dica: Período de entrega)", amb.UltimaTela);
        }
        await amb.Comandos("tocar \"Selecione o cliente\"", "tela");
        await amb.Comandos($"item listView {amb.Posicao(MercadoCentral)}", "tocar TIE_text[0]", "tocar \"Tarde\"", "menu acao_menu_salvar", "esperar", "tela");
        await amb.NaTela("ListagemPedidosActivity");
        Assert.Contains(amb.NoAparelho<CampoCustom>("select * from pedidos_campocustompedido"), c => c.CampoId == 198 && c.ItemListaId == 178);
        // A new order leaves the list as it was (EdicaoPedido asks it for no refresh); the next opening shows it.
        await amb.Comandos("voltar", "abrir", "esperar", "tela");
        await amb.NaTela("ListagemPedidosActivity");
        Assert.Contains("Chip \"1\"", amb.UltimaTela);   // the unsent badge

        await amb.Comandos("tocar \"NÃO ENVIADOS\"", "esperar 1", "tela");
        amb.Posicao("\"Mercado Central\"");
        await amb.Comandos("menu ActionFilter", "digitar ActionFilter zzz", "esperar 1", "tela");
        Assert.DoesNotContain("\"Mercado Central\"", amb.UltimaTela);
        await amb.Comandos("digitar ActionFilter merc", "esperar 1", "tela");
        amb.Posicao("\"Mercado Central\"");
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Novo_pedido_pede_a_condicao_e_salva_condicao_transportadora_e_campos_custom()
    {
        using var amb = await fix.Aparelho("vendedor");
        await NovoPedidoDoVendedor(amb);

        // Generating the order with no payment condition: the app's message on the selector.
        await amb.Comandos("menu acao_menu_gerar_pedido", "tela");
        Assert.Contains("(erro: Informe a condição de pagamento.)", amb.UltimaTela);

        // Condition, carrier, the two custom fields (text; list, picked by typing its value and leaving the field).
        await amb.Comandos("tocar TIE_text[0]", "tocar \"À vista\"", "tocar TIE_text[3]", "tocar \"Logística Litoral\"",
            "digitar camposCustom_container/1/0 Manhã", "digitar camposCustom_container/0/0 OC-777", "tela");
        Assert.Contains("\"Venda\"", amb.UltimaTela);   // the order type selector (plan "O")
        await amb.Comandos("menu acao_menu_salvar", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");

        var pedido = Assert.Single(amb.NoAparelho<Pedido>("select * from pedidos_pedido"));
        Assert.Equal((100, 50, 61), (pedido.ClienteId, pedido.CondicaoId, pedido.TransportadoraId));
        var campos = amb.NoAparelho<CampoCustom>("select * from pedidos_campocustompedido where pedido_id = ? order by campo_custom_id", pedido.Id);
        Assert.Equal(new[] { (197, "OC-777", (int?)null), (198, "", 199) }, campos.Select(c => (c.CampoId, c.Texto, c.ItemListaId)));
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Itens_do_catalogo_com_ipi_e_st_e_a_edicao_pela_lista_de_itens_fecham_com_a_conta()
    {
        using var amb = await fix.Aparelho("vendedor");
        await NovoPedidoDoVendedor(amb);
        await amb.Comandos("tocar TIE_text[0]", "tocar \"À vista\"", "tocar botaoProdutos", "tela");
        await amb.NaTela("CatalogoProdutos");

        // CAF-500: 18.90, policy 5% -> 17.96; CAF-1K: 34.50, rep 2% then policy 5% -> 32.12 (IPI 5%, ST 8.5% on price + IPI).
        await ItemDoCatalogo(amb, "CAF-500", "4");
        await ItemDoCatalogo(amb, "CAF-1K", "2", "digitar campoConteudo[0] 2");
        await amb.Comandos("menu catalogo_salvar", "esperar", "tela");
        await amb.NaTela("EdicaoPedido");
        // 4 × 17.96 × 1.05 × 1.085 = 81.84; 2 × 32.12 × 1.05 × 1.085 = 73.19
        Assert.Contains("tv_valor_total_pedido TextView \"155,03\"", amb.UltimaTela);

        // The item list of the order: CAF-500 to 6 (122.77), then save; the order list shows the new total.
        await amb.Comandos($"item itens_do_pedido_recyclerview {amb.Posicao("CAF-500")}", "digitar inputTextQuantidade1 6",
            "menu botao_salvar", "menu acao_menu_salvar", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");
        Assert.Contains("Valor TextView \"195,96\"", amb.UltimaTela);

        Assert.Equal(195.96m, Assert.Single(amb.NoAparelho<Pedido>("select * from pedidos_pedido")).Total);
        Assert.Equal(new[] { ("CAF-500", 6m, 17.96m, (int?)40), ("CAF-1K", 2m, 32.12m, 40) },
            Itens(amb).Select(i => (i.Codigo, i.Quantidade, i.PrecoFinal, i.TabelaId)));
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Item_com_desconto_do_vendedor_abre_e_salva_quando_o_limite_de_desconto_dele_vai_a_zero()
    {
        // A quote with CAF-500 and the rep's 3%; the phone then moves to a server of its own, where the office has set
        // the rep's maximum discount for the represented company to 0 (representantes/ row 20).
        using var amb = new Ambiente(TimeSpan.FromMilliseconds(Limite - 10_000));
        JsonNode dados;
        using (var antes = await fix.Aparelho("vendedor"))
        {
            await NovoPedidoDoVendedor(antes);
            await antes.Comandos("tocar botaoProdutos", "tela");
            await ItemDoCatalogo(antes, "CAF-500", "4", "digitar campoConteudo[0] 3");
            await antes.Comandos("menu catalogo_salvar", "esperar", "menu acao_menu_salvar", "esperar");
            await antes.Sair();
            dados = JsonNode.Parse(File.ReadAllText(antes.ArquivoServidor));
            Directory.Move(antes.DadosAparelho, amb.DadosAparelho);
        }
        dados["empresas"][0]["tabelas"]["representantes/"].AsArray().Single(r => (int)r["id"] == 20)["desconto_maximo"] = 0;
        File.WriteAllText(amb.ArquivoServidor, dados.ToJsonString());
        await amb.IniciarServidor();
        amb.IniciarAparelho();
        await amb.DoMenu("Sincronizar");
        await amb.NaTela("ListagemPedidos2");

        // The item opens from the order (no crash on the seller-discount fields), goes to 6 and keeps its 3%.
        await amb.Comandos($"item list_view {amb.Posicao("\"Orçamento\"")}", "tela");
        await amb.Comandos($"item itens_do_pedido_recyclerview {amb.Posicao("CAF-500")}", "tela");
        amb.SemQuebra();
        await amb.NaTela("EdicaoItemPedido");
        await amb.Comandos("digitar inputTextQuantidade1 6", "menu botao_salvar", "menu acao_menu_salvar", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");
        Assert.Equal(("CAF-500", 6m, "3"), Itens(amb).Select(i => (i.Codigo, i.Quantidade, i.Descontos)).Single());
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Quantidade_do_item_em_digitacao_nao_e_reescrita_pela_tela()
    {
        using var amb = await fix.Aparelho("vendedor");
        await NovoPedidoDoVendedor(amb);
        await amb.Comandos("tocar botaoProdutos", "tela");
        await amb.NaTela("CatalogoProdutos");

        // "10," on the way to "10,5": the refresh finds the same 10 and leaves the typed text (and the caret) alone.
        await amb.Comandos($"tocarnoitem listagem {amb.Posicao("CAF-500")} layoutPrincipal", "digitar inputTextQuantidade1 10,", "tela");
        Assert.Contains("inputTextQuantidade1 EditText \"10,\"", amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Desconto_de_politica_editado_vai_a_sua_regra_quando_os_ids_comecam_igual()
    {
        // The policy's second rule (12% from 10 units) renumbered 711, an id that starts with the first rule's 71.
        var dados = JsonNode.Parse(File.ReadAllText((await ServidorCompartilhado.Obter()).ArquivoServidor));
        dados["empresas"][0]["tabelas"]["politicas_comerciais/regra/"][1]["id"] = 711;
        using var amb = new Ambiente(TimeSpan.FromMilliseconds(Limite - 10_000));
        File.WriteAllText(amb.ArquivoServidor, dados.ToJsonString());
        await amb.IniciarServidor();
        amb.IniciarAparelho();
        await amb.Comandos(Ambiente.Login("vendedor@exemplo.com.br", "vendas123"));
        await NovoPedidoDoVendedor(amb);
        await amb.Comandos("tocar botaoProdutos", "tela");
        await amb.NaTela("CatalogoProdutos");

        // CAF-500 × 10: 18.90, 5% (rule 71) then 12% (rule 711) -> 15.80; rule 711 down to 10% (its field,
        // the last of six: seller discounts, increases, the policy's two) -> 16.16.
        await amb.Comandos($"tocarnoitem listagem {amb.Posicao("CAF-500")} layoutPrincipal", "digitar inputTextQuantidade1 10", "tela");
        Assert.Contains("precoFinalDoProduto TextView \"R$ 15,80\"", amb.UltimaTela);
        await amb.Comandos("digitar campoConteudo[5] 10", "tela");
        Assert.Contains("precoFinalDoProduto TextView \"R$ 16,16\"", amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Grades_cor_e_tamanho_e_de_variacoes_levam_as_quantidades_ao_pedido()
    {
        using var amb = await fix.Aparelho("vendedor");
        await NovoPedidoDoVendedor(amb);
        await amb.Comandos("tocar botaoProdutos", "tela");

        // CAM-01 (older grid): Azul × P, M: 3 each (the numeric keypad); then Branco × G: 5.
        await amb.Comandos($"tocarnoitem listagem {amb.Posicao("CAM-01")} gradeNome", "tocar layoutCores/1", "tocar layoutTamanhos/1",
            "tocar layoutTamanhos/2", "tocar botaoAdicionarQuantidades", "tocar tecla_numero_3", "botao Ok",
            "tocar layoutCores/2", "tocar layoutTamanhos/3", "tocar botaoAdicionarQuantidades", "tocar tecla_numero_5", "botao Ok",
            "menu botao_salvar", "tela");
        await amb.NaTela("EdicaoItemPedido");
        await amb.Comandos("menu botao_salvar", "tela");

        // AVE-01 (variation grid): sizes M and G too, then P • Preto and M • Vermelho: 2; M • Preto: 4; the other three: 1;
        // back up to the item, which lists 5 of the 6 and "Ver mais" (ItensDeGradeAdicionadosActivity) all of them.
        await amb.Comandos($"tocarnoitem listagem {amb.Posicao("AVE-01")} gradeNome", "tocar \"M\"", "tocar \"G\"", "tela");
        await amb.NaTela("EdicaoGradeV3Activity");
        await amb.Comandos($"item informacoesDaGradeAdapter {amb.Posicao("P • Preto")}", $"item informacoesDaGradeAdapter {amb.Posicao("M • Vermelho")}",
            "digitar quantidadeGrade 2", "tocar botaoConfirmarGrade", $"item informacoesDaGradeAdapter {amb.Posicao("M • Preto")}",
            "digitar quantidadeGrade 4", "tocar botaoConfirmarGrade", $"item informacoesDaGradeAdapter {amb.Posicao("P • Vermelho")}",
            $"item informacoesDaGradeAdapter {amb.Posicao("G • Preto")}", $"item informacoesDaGradeAdapter {amb.Posicao("G • Vermelho")}",
            "digitar quantidadeGrade 1", "tocar botaoConfirmarGrade", "esperar 1", "menu home", "tela");
        Assert.Contains("quantidadeGrade TextView \"11 UN\"", amb.UltimaTela);
        await amb.Comandos("tocar edicao_item_botao_painel_grade_ver_mais", "tela");
        await amb.NaTela("ItensDeGradeAdicionadosActivity");
        Assert.Contains("#5 item_nome TextView \"G • Vermelho\" | item_preco TextView \"R$ 39,90\" | item_quantidade TextView \"1\"", amb.UltimaTela);
        await amb.Comandos("voltar", "menu botao_salvar", "menu catalogo_salvar", "esperar", "menu acao_menu_salvar", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");

        var itens = Itens(amb);
        var camiseta = Assert.Single(itens, i => i.Codigo == "CAM-01");
        Assert.Equal(11m, camiseta.Quantidade);
        Assert.Equal("230#232:3|230#233:3|230#234:0|231#232:0|231#233:0|231#234:5|", camiseta.Grade);
        Assert.Equal(new[] { ("AVE-01-G-PR", 1m), ("AVE-01-G-VE", 1m), ("AVE-01-M-PR", 4m), ("AVE-01-M-VE", 2m), ("AVE-01-P-PR", 2m), ("AVE-01-P-VE", 1m) },
            itens.Where(i => i.AgregadorId == 220).Select(i => (i.Codigo, i.Quantidade)).OrderBy(i => i.Codigo));
        Assert.Equal(29.9m * 11 + 39.9m * 11, Assert.Single(amb.NoAparelho<Pedido>("select * from pedidos_pedido")).Total);
        amb.SemQuebra();
    }
}
