// Catalogue, product and commercial-policy jobs, each run on the device from the app's start: represented companies
// and their products, the order's catalogue (both loadings), the barcode scan, the product detail with its images,
// product create and edit synced to the server, the policy discounts of an order (automatic rule, suggestion,
// bulk discount and its maximum) and the sales rep's flex balance with the order's profitability.
using System.Text.RegularExpressions;
using SQLite;
using Xunit;

namespace App.Tests;

public class CatalogoTests : IClassFixture<Compartilhado>
{
    /// <summary>
    /// Per-test timeout in milliseconds for xUnit's Fact attribute; the environment built directly
    /// in this class gets a time span 10 000 ms shorter, so its own limit comes before xUnit's.
    /// </summary>
    const int Limite = 120_000;
    readonly Compartilhado fix;

    public CatalogoTests(Compartilhado fix) => this.fix = fix;

    /// <summary>
    /// Row of the device's order-item table, read back after a save; only the mapped columns are
    /// filled, so a select * query can be mapped onto it.
    /// </summary>
    [Table("pedidos_itempedido")]
    class Item
    {
        [Column("pedido_id")] public int PedidoId { get; set; }
        [Column("produto_id")] public int ProdutoId { get; set; }
        [Column("quantidade")] public decimal Quantidade { get; set; }
        /// <summary>
        /// Raw JSON of the policy rules applied to the item; the tests search it as text for pairs
        /// such as discount 8.0 with rule 71.
        /// </summary>
        [Column("regras_item_pedido_politica_json")] public string Regras { get; set; }
        /// <summary>
        /// Nullable; it is asserted as a negative amount, a debit, once the rep gives a discount of
        /// their own.
        /// </summary>
        [Column("total_saldo_flex")] public decimal? SaldoFlex { get; set; }
    }

    /// <summary>
    /// Row of the device's order table, used to check status, profitability band and the order's
    /// flex total after each save.
    /// </summary>
    [Table("pedidos_pedido")]
    class Pedido
    {
        [Column("id")] public int Id { get; set; }
        [Column("status")] public string Status { get; set; }
        [Column("rentabilidade")] public int Rentabilidade { get; set; }
        [Column("total_saldo_flex")] public decimal? SaldoFlex { get; set; }
    }

    /// <summary>
    /// It has no Table attribute, so it is only filled from an explicit join whose single selected
    /// column is a.id; that id also names the downloaded image file.
    /// </summary>
    class Arquivo
    {
        [Column("id")] public int Id { get; set; }
    }

    /// <summary>Side menu > Clientes > Mercado Central > "Criar pedido" > Produtos: the new order's catalogue.</summary>
    static async Task AbrirCatalogoDeUmNovoPedido(Ambiente amb)
    {
        await AbrirDoMenu(amb, "Clientes");
        // The client row is located by its quoted name on the current screen rather than by a
        // fixed index, and the pause comes before the dump so that NaTela sees the catalogue.
        await amb.Comandos($"item listView {amb.Posicao("\"Mercado Central\"")}", "tocar botaoFixoCriarPedido", "tocar botaoProdutos", "esperar 1", "tela");
        await amb.NaTela("CatalogoProdutos");
    }

    static Task AbrirDoMenu(Ambiente amb, string titulo) => amb.DoMenu(titulo);

    [Fact(Timeout = Limite)]
    public async Task Representadas_abrem_os_produtos_da_escolhida_e_a_pesquisa_filtra()
    {
        // Company 2 (a represented-companies plan) through the login of its administrator, who also works in company 1.
        var servidor = await ServidorCompartilhado.Obter();
        // Unlike the fixture's devices, this one is built on the shared server's API and data file
        // and starts with a login typed by the test, so the company dialog appears.
        using var amb = new Ambiente(TimeSpan.FromMilliseconds(Limite - 10_000), servidor.Api, null, servidor.ArquivoServidor);
        amb.IniciarAparelho();
        await amb.Comandos(Ambiente.Login("gestora@exemplo.com.br", "gestora123"));
        // The company dialog shows only after the login completes, so the screen is polled;
        // amb.Fim is the failure message.
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("Escolha a empresa")), amb.Fim);
        // Picks the company by the position of its name in the dialog list, then checks the order
        // list opened.
        await amb.Comandos($"item android:list {amb.Posicao("Representações Litoral")}", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");

        await AbrirDoMenu(amb, "Representadas");
        await amb.NaTela("ListagemRepresentadas");
        await amb.Comandos($"item listView {amb.Posicao("\"Pescados do Litoral\"")}", "esperar 1", "tela");
        await amb.NaTela("ListagemDeProduto");
        // The quoted product code proves the chosen company's products are listed.
        Assert.Contains("\"SAR-250\"", amb.UltimaTela);

        // A term that matches nothing of SAR-250 must hide it, and a prefix of its name must bring
        // it back.
        await amb.Comandos("menu miPesquisar", "digitar miPesquisar atum", "esperar 1", "tela");
        Assert.DoesNotContain("\"SAR-250\"", amb.UltimaTela);
        await amb.Comandos("digitar miPesquisar sard", "esperar 1", "tela");
        Assert.Contains("textViewNomeProduto TextView \"Sardinha em conserva 250 g\"", amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Catalogo_pesquisa_categoria_sem_categoria_e_adicao_rapida_nas_duas_cargas()
    {
        // The sales rep has the old loading; the administrator the optimised one (beta feature).
        foreach (var usuario in new[] { "vendedor", "admin" })
        {
            // Each user gets a device of its own from the fixture, disposed by using at the end of
            // the iteration.
            using var amb = await fix.Aparelho(usuario);
            await AbrirCatalogoDeUmNovoPedido(amb);

            // The term matches both CAF codes but not ARR-5K, checking the filter in either
            // loading.
            await amb.Comandos("digitar pesquisa_input caf", "esperar 1", "tela");
            Assert.Contains("\"CAF-500\"", amb.UltimaTela);
            Assert.Contains("\"CAF-1K\"", amb.UltimaTela);
            Assert.DoesNotContain("\"ARR-5K\"", amb.UltimaTela);

            // The search is cleared first, so the category is the only filter; the uncategorised
            // entry must show SAC-50 and drop CAF-500.
            await amb.Comandos("tocar buttonClear", "menu categorias", "esperar 1", "tela");
            await amb.Comandos($"item recyclerViewCategorias {amb.Posicao("\"Produtos sem categoria\"")}", "esperar 1", "tela");
            Assert.Contains("\"SAC-50\"", amb.UltimaTela);
            Assert.DoesNotContain("\"CAF-500\"", amb.UltimaTela);

            // Two taps on the first row's add button give quantity 2 and R$ 7,00, that is R$ 3,50
            // a unit.
            await amb.Comandos("tocarnoitem listagem 0 ivBotaoAdicionar", "tocarnoitem listagem 0 ivBotaoAdicionar", "esperar 1", "tela");
            // The footer shows its totals (in the flex variant for the rep, who has a flex account).
            Assert.Matches("textQuantidadeTotal(ComSaldoFlex)? TextView \"2\"", amb.UltimaTela);
            Assert.Matches("textValorTotal(ComSaldoFlex)? TextView \"R\\$ 7,00\"", amb.UltimaTela);

            // Saving writes the items to the device's order-item table; product 205, the tapped
            // first row, must hold quantity 2.
            await amb.Comandos("menu catalogo_salvar", "esperar 1", "tela");
            await amb.NaTela("EdicaoPedido");
            Assert.Contains(amb.NoAparelho<Item>("select * from pedidos_itempedido"), i => i.ProdutoId == 205 && i.Quantidade == 2);
            amb.SemQuebra();
        }
    }

    [Fact(Timeout = Limite)]
    public async Task Codigo_de_barras_acha_o_produto_no_catalogo_e_um_desconhecido_nada()
    {
        using var amb = await fix.Aparelho("vendedor");
        await AbrirCatalogoDeUmNovoPedido(amb);

        // "codigo" feeds a scanned value and the button runs the lookup; a known code narrows the
        // catalogue to that product alone.
        await amb.Comandos("codigo ARR-5K", "tocar botaoDoCodigoDeBarras", "esperar 1", "tela");
        Assert.Contains("codigo TextView \"ARR-5K\"", amb.UltimaTela);
        Assert.DoesNotContain("\"CAF-500\"", amb.UltimaTela);

        // An unknown code leaves a message that quotes the scanned value.
        await amb.Comandos("codigo 999999", "tocar botaoDoCodigoDeBarras", "esperar 1", "tela");
        Assert.Contains("mensagem TextView \"Nenhum produto encontrado para \"999999\"\"", amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Detalhe_do_produto_mostra_precos_por_tabela_impostos_estoque_e_as_imagens_baixadas()
    {
        using var amb = await fix.Aparelho("admin");
        await AbrirDoMenu(amb, "Produtos");
        await amb.Comandos($"item recyclerViewProdutos {amb.Posicao("\"CAF-500\"")}", "esperar 1", "tela");
        await amb.NaTela("DetalheProduto");

        var tela = amb.UltimaTela;
        // Assert.Single proves the default table's label is drawn exactly once; the regional table
        // is listed alongside it.
        Assert.Single(Regex.Matches(tela, "LblCampo TextView \"Tabela Padrão:\""));
        Assert.Contains("LblCampo TextView \"Tabela Sul 2026:\"", tela);
        Assert.Contains("TxtCampo TextView \" R$ 18,90\"", tela);
        Assert.Contains("TxvIpi TextView \"5%\"", tela);
        Assert.Contains("TxvSt TextView \"8,5%\"", tela);
        Assert.Contains("TxvEstoque TextView \"120\"", tela);
        Assert.DoesNotContain("\"Ver mais\"", tela);   // a product without variations

        if (amb.Midia != null)   // the seed's images exist only with the server's https address
        {
            List<Arquivo> arquivos = null;
            // Polls the device database until a file linked to product 200, CAF-500, is flagged as
            // downloaded; the PNG on disk is named by that file id under files/Imagens/1.
            await amb.EsperarAte(() => (arquivos = amb.NoAparelho<Arquivo>("select a.id from representadas_arquivoimagemproduto a join " +
                "representadas_imagemproduto i on i.arquivo_id = a.id where i.produto_id = ? and a.download_concluido = 1", 200)).Count > 0);
            Assert.Single(arquivos);
            Assert.True(File.Exists(Path.Combine(amb.DadosAparelho, "files", "Imagens", "1", arquivos[0].Id + ".png")), "imagem não baixada");
            await amb.Comandos("tocar painel_da_imagem", "esperar 1", "tela");
            await amb.NaTela("DetalheImagens");
            // The pager opens on page 0, the first image.
            Assert.Contains("pgr_imagens CustomViewPager (página 0)", amb.UltimaTela);
            await amb.Comandos("voltar");
        }

        // AVE-01 draws five of its six variations; "Ver mais" lists them all.
        await amb.Comandos("voltar", "tela");
        // The back before this leaves the detail for the list; AVE-01 is then opened and its "Ver
        // mais" button tapped in one batch.
        await amb.Comandos($"item recyclerViewProdutos {amb.Posicao("\"AVE-01\"")}", "esperar 1", "tocar BtnGradeV3VerMais", "tela");
        await amb.NaTela("VerMaisProdutosGradeV3Activity");
        // Counts rows whose code starts with the AVE-01- prefix: six, one for each variation.
        Assert.Equal(6, Regex.Matches(amb.UltimaTela, "txvCodigo TextView \"AVE-01-").Count);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Produto_criado_e_alterado_pelo_administrador_chega_ao_servidor()
    {
        using var amb = await fix.Aparelho("admin");
        // A random code in 1000–9999, so Id() can find this run's product among the server's
        // products; Id() takes the first match.
        var codigo = "CHA-" + Random.Shared.Next(1000, 9999);
        await AbrirDoMenu(amb, "Produtos");
        // The admin's product list shows exactly one floating add button.
        Assert.Single(Regex.Matches(amb.UltimaTela, "fabNovaTarefa FloatingActionButton"));
        // Saving the empty form must fail on the required name.
        await amb.Comandos("tocar fabNovaTarefa", "menu botao_salvar", "tela");
        Assert.Contains("etxtNome EditText \"\" (erro: Este campo é obrigatório.)", amb.UltimaTela);

        // Indexes 0 and 1 are the first two price fields; only the second, 11,90, is checked on
        // the server, under table 40.
        await amb.Comandos($"digitar etxtCodigo {codigo}", "digitar etxtNome Chá mate 250 g", "digitar etxtUnidade CX",
            "digitar etxt_Preco[0] 12,50", "digitar etxt_Preco[1] 11,90", "menu botao_salvar", "tela");
        await amb.NaTela("ListagemDeProduto");
        await AbrirDoMenu(amb, "Sincronizar");
        // Each call queries the server again; it is null while the list is unavailable or the code
        // has not arrived.
        int? Id() => amb.NoServidor("produtos/")?.Where(p => p.GetProperty("codigo").GetString() == codigo)
            .Select(p => (int?)p.GetProperty("id").GetInt32()).FirstOrDefault();
        // Calls Id() for every price row, so each call also re-queries the products; null until a
        // row for table 40 exists.
        decimal? Preco() => amb.NoServidor("produtos_tabelas_preco/")?.Where(p => p.GetProperty("produto_id").GetInt32() == Id()
            && p.GetProperty("tabela_id").GetInt32() == 40).Select(p => (decimal?)p.GetProperty("preco").GetDecimal()).FirstOrDefault();
        // Polls until both the product and its price have reached the server.
        Assert.True(await amb.EsperarAte(() => Id() != null && Preco() == 11.90m), "produto não chegou ao servidor\n" + amb.Fim);

        await AbrirDoMenu(amb, "Produtos");
        // Opens the product by its code, changes the second price and saves; back returns to the
        // list before the second sync.
        await amb.Comandos($"item recyclerViewProdutos {amb.Posicao($"\"{codigo}\"")}", "menu BtnEditar", "digitar etxt_Preco[1] 10,90",
            "menu botao_salvar", "voltar", "tela");
        await amb.NaTela("ListagemDeProduto");
        await AbrirDoMenu(amb, "Sincronizar");
        // Only the new price 10,90 ends the wait; the message shows what the server holds.
        Assert.True(await amb.EsperarAte(() => Preco() == 10.90m), $"preço no servidor: {Preco()}\n" + amb.Fim);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Politica_aplica_a_regra_sugere_a_de_quantidade_e_o_desconto_em_lote_respeita_o_maximo()
    {
        using var amb = await fix.Aparelho("vendedor");
        await AbrirCatalogoDeUmNovoPedido(amb);
        // The first search shows CAF-500, and one unit of it is added.
        await amb.Comandos("digitar pesquisa_input caf", "esperar 1", "tela");
        await amb.Comandos($"tocarnoitem listagem {amb.Posicao("\"CAF-500\"")} ivBotaoAdicionar", "esperar 1");
        // A new search binds the rows again: the automatic 5% (rule 71) and the suggestion of rule 72 (10 units).
        await amb.Comandos("digitar pesquisa_input cafe", "esperar 1", "tela");
        // 5% off R$ 18,90 is 17,955, shown rounded as 17,96.
        Assert.Contains("preco TextView \"R$ 17,96\"", amb.UltimaTela);
        // Tapping the row's cell opens the policy suggestions, where the suggested rule's chip
        // shows 15%.
        await amb.Comandos($"tocarnoitem listagem {amb.Posicao("\"CAF-500\"")} contentCellOffCatalog", "esperar 1", "tela");
        await amb.NaTela("PoliticaSugestoesActivity");
        Assert.Contains("chip_label TextView \"-  15%\"", amb.UltimaTela);
        // Adding the first suggestion returns to the catalogue, which is then saved into the
        // order.
        await amb.Comandos("tocarnoitem politicas_recycler_view 0 politica_regra_card_botao_adicionar", "esperar 1", "tela");
        await amb.NaTela("CatalogoProdutos");
        await amb.Comandos("menu catalogo_salvar", "esperar 1", "tela");
        await amb.NaTela("EdicaoPedido");

        // Bulk discount of rule 71 (up to 10%): 12% is refused, its items are listed, 8% is applied.
        await amb.Comandos("tocarnoitem itens_do_pedido_recyclerview 0 b_descontos_em_lote", "tocar descontosComerciais", "esperar 1", "tela");
        await amb.NaTela("PoliticaDescontosLoteActivity");
        // Opens rule 71's card, types 12 and applies; the rule's 10% maximum makes the app refuse
        // it with a dialog.
        await amb.Comandos("tocarnoitem politicasRecyclerView 0 politica_regra_card_navegar_adiante",
            "digitar politica_descontos_em_lote_descontos 12", "tocar politica_toolbar_aplicar", "tela");
        Assert.Contains("android:message TextView \"O desconto deve ser menor ou igual a 10,0\"", amb.UltimaTela);
        // The positive button dismisses the dialog, and the affected-items count opens a list that
        // must include CAF-500.
        await amb.Comandos("botao positivo", "tocar politica_descontos_em_lote_itens_afetados_quantidade", "tela");
        await amb.NaTela("PoliticaRegraAplicadaItensActivity");
        Assert.Contains("politicas_desconto_em_lote_itens_cod_produto AppCompatTextView \"CAF-500\"", amb.UltimaTela);
        // Back on the bulk screen, 8 is within the maximum, so applying returns to the order.
        await amb.Comandos("voltar", "digitar politica_descontos_em_lote_descontos 8", "tocar politica_toolbar_aplicar", "esperar 1", "tela");
        await amb.NaTela("EdicaoPedido");

        // Single: the order has one item for product 200, and the suggestion brought its quantity
        // to 10.
        var item = amb.NoAparelho<Item>("select * from pedidos_itempedido where produto_id = 200").Single();
        Assert.Equal(10, item.Quantidade);
        // Each rule applied to the item keeps its own discount entry in the JSON: 8 for rule 71
        // and 12 for rule 72.
        Assert.Contains("\"desconto\":8.0,\"regra_id\":71", item.Regras);
        Assert.Contains("\"desconto\":12.0,\"regra_id\":72", item.Regras);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Saldo_flex_acompanha_o_desconto_do_vendedor_e_o_limite_barra_o_pedido()
    {
        using var amb = await fix.Aparelho("vendedor");
        await AbrirDoMenu(amb, "Clientes");
        // The first field of the new order opens a selection list, where the "À vista" option is
        // picked before the products are opened.
        await amb.Comandos($"item listView {amb.Posicao("\"Mercado Central\"")}", "tocar botaoFixoCriarPedido", "tocar TIE_text[0]", "esperar 1", "tela");
        await amb.Comandos($"tocarnoitem rv_lista_dados {amb.Posicao("\"À vista\"")} radioButton_itemListaSelecionarFiltrar_selecao", "esperar 1",
            "tocar botaoProdutos", "esperar 1", "digitar pesquisa_input caf", "esperar 1", "tela");
        await amb.Comandos($"tocarnoitem listagem {amb.Posicao("\"CAF-500\"")} ivBotaoAdicionar", "esperar 1", "menu catalogo_salvar", "esperar 1", "tela");
        await amb.NaTela("EdicaoPedido");
        // One unit at policy prices and no discount of the rep's own leave a flex balance of zero.
        Assert.Contains("tv_saldo_flex_valor TextView \"R$ 0,00\"", amb.UltimaTela);
        // Re-reads the single order row on each call, so every assertion sees the latest save.
        Pedido Salvo() => amb.NoAparelho<Pedido>("select * from pedidos_pedido").Single();
        Assert.Equal(1, Salvo().Rentabilidade);   // Bom: 5% of the policy, within the 5% band

        // 100 units with 10% of the rep's own: R$ 158,00 of flex, more than the account's R$ 150,00.
        await amb.Comandos($"item itens_do_pedido_recyclerview {amb.Posicao("CAF-500 - Café torrado 500 g")}", "digitar inputTextQuantidade1 100",
            "digitar campoConteudo[0] 10", "esperar 1", "menu botao_salvar", "esperar 1", "tela");
        await amb.NaTela("EdicaoPedido");
        // The label switches to the debit wording and the value turns negative; 158 over 100 units
        // is R$ 1,58 a unit.
        Assert.Contains("tv_saldo_flex_label TextView \"Saldo flex a debitar\" | tv_saldo_flex_valor TextView \"- R$ 158,00\"", amb.UltimaTela);
        // The item and the order hold the same −158 because the order has this one item.
        Assert.Equal(-158m, amb.NoAparelho<Item>("select * from pedidos_itempedido where produto_id = 200").Single().SaldoFlex);
        Assert.Equal(-158m, Salvo().SaldoFlex);
        Assert.Equal(3, Salvo().Rentabilidade);   // Ruim: beyond the 10% band

        // Generating the order checks the account: 158 is needed and 150 is available, so the
        // order is refused.
        await amb.Comandos("menu acao_menu_gerar_pedido", "esperar 1", "tela");
        Assert.Contains("Saldo flex insuficiente. Para gerar este pedido você deve ter R$ 158,00 de saldo disponível. O saldo atual é de R$ 150,00.", amb.UltimaTela);
        Assert.Equal("1", Salvo().Status);   // still a quote
        amb.SemQuebra();
    }
}
