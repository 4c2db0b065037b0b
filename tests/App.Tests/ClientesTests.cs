// The customers' jobs, each walked on the device from the app's start: the list and its search, the
// customer's detail with its overdue titles, a new customer and its edit on the old form (sales rep) up to the sync,
// and the same on the administrator's new form (beta). The new customers are the tests' own records; the seed
// customers are only read.
using System.Text.RegularExpressions;
using SQLite;
using Xunit;

namespace App.Tests;

/// <summary>
/// Through xUnit's IClassFixture, one Compartilhado instance is passed to this class's constructor
/// and shared by every test here. Each test still opens its own device session with _fix.Aparelho
/// and disposes it with using.
/// </summary>
public class ClientesTests : IClassFixture<Compartilhado>
{
    /// <summary>
    /// This is the timeout in milliseconds for every Fact below: 150_000 ms is two and a half
    /// minutes, after which xUnit fails the test.
    /// </summary>
    const int Limite = 150_000;
    readonly Compartilhado _fix;

    public ClientesTests(Compartilhado fix) => _fix = fix;

    /// <summary>
    /// This is the row type that NoAparelho reads back from the app's database on the device.
    /// sqlite-net maps each property by its Column name, so only these five columns of
    /// vendas_cliente are filled.
    /// </summary>
    [Table("vendas_cliente")]
    class Cliente
    {
        [Column("id")] public int Id { get; set; }
        [Column("razao_social")] public string RazaoSocial { get; set; }
        [Column("cidade")] public string Cidade { get; set; }
        /// <summary>
        /// The create tests check this is true right after saving, and after Sincronizar they wait
        /// for it to turn false.
        /// </summary>
        [Column("cadastrado_offline")] public bool CadastradoOffline { get; set; }
        /// <summary>
        /// Only the SUFRAMA test reads this column.
        /// </summary>
        [Column("suframa")] public string Suframa { get; set; }
    }

    /// <summary>
    /// Opens the customer list from the side menu and waits for ListagemClientes, so the commands
    /// that follow act on the list. Tests call it again after a sync or an edit to get back to the
    /// list.
    /// </summary>
    static async Task AbrirClientes(Ambiente amb)
    {
        await amb.DoMenu("Clientes");
        await amb.NaTela("ListagemClientes");
    }

    /// <summary>
    /// Only starts the sync from the side menu and does not wait for it to end. Callers poll its
    /// effects on the server or the device with EsperarAte.
    /// </summary>
    static Task Sincronizar(Ambiente amb) => amb.DoMenu("Sincronizar");

    [Fact(Timeout = Limite)]
    public async Task Lista_mostra_o_bloqueado_e_pesquisa_por_nome_e_por_cnpj()
    {
        using var amb = await _fix.Aparelho("vendedor");
        await AbrirClientes(amb);
        // [^\n]* never crosses a newline, so the Bloqueado chip and the overdue reason must be on
        // the same dumped line as Atacado Norte.
        Assert.Matches("NomeFantasia TextView \"Atacado Norte\"[^\n]*tv_textoChip TextView \"Bloqueado\"[^\n]*\"Motivo: Inadimplência\"", amb.UltimaTela);
        // By the same one-line rule, Mercado Central's row must carry no Bloqueado text; a chip on
        // another row does not match.
        Assert.DoesNotMatch("\"Mercado Central\"[^\n]*Bloqueado", amb.UltimaTela);

        // The one-second wait lets the list refilter after typing, before tela dumps the screen.
        await amb.Comandos("menu action_search", "digitar action_search mercado", "esperar 1", "tela");
        Assert.Contains("NomeFantasia TextView \"Mercado Central\"", amb.UltimaTela);
        Assert.DoesNotContain("\"Empório da Serra\"", amb.UltimaTela);

        // A CNPJ fragment with its dots goes into the same search box: Empório da Serra must
        // appear and the previous name match must be gone.
        await amb.Comandos("digitar action_search 19.131.243", "esperar 1", "tela");
        Assert.Contains("NomeFantasia TextView \"Empório da Serra\"", amb.UltimaTela);
        Assert.DoesNotContain("\"Mercado Central\"", amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Detalhe_do_bloqueado_mostra_as_abas_e_os_titulos_vencidos()
    {
        using var amb = await _fix.Aparelho("vendedor");
        await AbrirClientes(amb);
        // Posicao is given the quoted name, so the tap follows the customer's row wherever the
        // list places it.
        await amb.Comandos($"item listView {amb.Posicao("\"Atacado Norte\"")}", "esperar 1", "tela");
        await amb.NaTela("DetalheCliente");
        // The escaped \\| matches the literal pipe that separates two fields in the dump.
        Assert.Matches("\"Motivo: Inadimplência\" \\| tvTextoInformacoes TextView \"Bloqueado\"", amb.UltimaTela);
        Assert.Contains("tvTextoInformacoes TextView \"Rede Paraná de Mercados\"", amb.UltimaTela);

        await amb.Comandos($"item rvAbaDados {amb.Posicao("Possui títulos vencidos")}", "tela");
        // Only the first line of the dump is checked; the word diálogo there shows that the
        // overdue titles opened as a dialog.
        Assert.Contains("diálogo", amb.UltimaTela.Split('\n')[0]);
        Assert.Contains("tvNumeroDocumentoTitulo TextView \"NF 000071\"", amb.UltimaTela);
        Assert.Contains("tvValorTitulo TextView \"R$ 2.890,00\"", amb.UltimaTela);

        // After the dialog closes, tabs 1 and 2 are selected in turn, so the assertions below see
        // the ViewPager on page 2.
        await amb.Comandos("tocar btFecharDialog", "item tabs 1", "item tabs 2", "tela");
        Assert.Contains("viewpager ViewPager (página 2)", amb.UltimaTela);
        Assert.Contains("\"Nenhum atendimento realizado\"", amb.UltimaTela);
        await amb.Comandos("item tabs 3", "tela");
        Assert.Contains("viewpager ViewPager (página 3)", amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Novo_cliente_pelo_cnpj_e_edicao_no_formulario_antigo_vao_ao_servidor()
    {
        const string Cnpj = "45723174000110", Nome = "Serra Azul Filial A";
        using var amb = await _fix.Aparelho("vendedor");
        await AbrirClientes(amb);

        // Saving the empty form: the required field's message.
        await amb.Comandos("tocar fabNovaTarefa", "menu botao_salvar", "tela");
        Assert.Contains("inputRazaoSocial EditText \"\" (erro: Este campo é obrigatório.)", amb.UltimaTela);

        // The CNPJ lookup fills the form from the server's registry.
        await amb.Comandos($"digitar inputCNPJ {Cnpj}", "tocar btBuscarCnpj", "tela");
        // The lookup answers asynchronously, so the form is polled until the razão social appears.
        // On a timeout, amb.Fim is the failure message.
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("inputRazaoSocial EditText \"Comercial Serra Azul Eireli\"")), amb.Fim);
        Assert.Contains("inputCidadeCliente EditText \"Joinville\"", amb.UltimaTela);
        await amb.Comandos($"digitar inputNomeFantasia {Nome}", "digitar textbox[0] compras@serraazul.com.br", "menu botao_salvar", "tela");
        await amb.NaTela("ListagemClientes");
        // Single fails if the save left no row, or more than one, for this CNPJ.
        var salvo = amb.NoAparelho<Cliente>("select * from vendas_cliente where cnpj = ?", Cnpj).Single();
        // The tuple compares the three fields in one assertion and shows all of them on failure.
        Assert.Equal(("Comercial Serra Azul Eireli", "Joinville", true), (salvo.RazaoSocial, salvo.Cidade, salvo.CadastradoOffline));

        // Sincronizar sends it (POST): the server gives it an id.
        await Sincronizar(amb);
        // Reads the server's clientes/ data on every call and matches the record by nome fantasia.
        // The ?. yields null when the read gives nothing, and the raw JSON text is returned for
        // substring checks.
        string NoServidor() => amb.NoServidor("clientes/")?
            .Where(c => c.GetProperty("nome_fantasia").GetString() == Nome).Select(c => c.GetRawText()).FirstOrDefault();
        // Both conditions must hold in the same poll: the server record carries the e-mail, and
        // the device row has its offline flag cleared.
        Assert.True(await amb.EsperarAte(() => NoServidor() is { } c && c.Contains("\"compras@serraazul.com.br\"")
            && !amb.NoAparelho<Cliente>("select * from vendas_cliente where cnpj = ?", Cnpj).Single().CadastradoOffline), amb.Fim);

        // Edit it (note, network picked in the field's drop-down), then Sincronizar again (PUT).
        await AbrirClientes(amb);
        // The drop-down is tapped and dumped before this call returns. The next line's Posicao
        // argument is evaluated only after that, while the options are open.
        await amb.Comandos($"item listView {amb.Posicao(Nome)}", "tocar floatingActionButton",
            "digitar inputInfoAdicionaisCliente Entrega às terças", "tocar selecionarRedeCampoSelect", "tela");
        // voltar leaves the detail after the save, so NaTela can find the list.
        await amb.Comandos($"item selecionarRedeCampoSelect {amb.Posicao("\"Associação Litoral\"")}", "menu botao_salvar", "voltar", "tela");
        await amb.NaTela("ListagemClientes");
        await Sincronizar(amb);
        // The picked network must reach the same server record as rede_id 461. The message puts
        // that record before amb.Fim.
        Assert.True(await amb.EsperarAte(() => NoServidor() is { } c && c.Contains("\"observacao\": \"Entrega às terças\"")
            && c.Contains("\"rede_id\": 461")), $"servidor: {NoServidor()}\n" + amb.Fim);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Novo_cliente_e_edicao_no_formulario_novo_vao_ao_servidor()
    {
        const string Cnpj = "60842157000196", Nome = "Padaria Aurora Ltda";
        using var amb = await _fix.Aparelho("admin");
        await AbrirClientes(amb);

        // A new customer in the administrator's form: name, CNPJ, a phone, an e-mail, a segment picked, no network.
        await amb.Comandos("tocar fabNovaTarefa", "esperar 1", "tela");
        // Confirms that the new form, ClienteActivity, opened.
        await amb.NaTela("ClienteActivity");
        await amb.Comandos($"digitar editText_cpfCnpj {Cnpj}", $"digitar editText_razaoSocial {Nome}",
            "digitar editText_telefone_cliente (47) 3322-1100", "digitar editText_email_cliente contato@aurora.com.br",
            $"tocarnoitem rvLista {amb.Posicao("component_segmento")} TIE_text", "esperar 1", "tela");
        await amb.Comandos($"tocarnoitem rv_lista_dados {amb.Posicao("\"Empórios e delicatessens\"")} radioButton_itemListaSelecionarFiltrar_selecao",
            "esperar 1", "menu Salvar", "esperar 1", "tela");
        await amb.NaTela("ListagemClientes");
        Assert.Contains($"NomeFantasia TextView \"{Nome}\"", amb.UltimaTela);

        // Sincronizar sends it (POST).
        await Sincronizar(amb);
        // This lookup matches by CNPJ and uses SingleOrDefault, so two server records with this
        // CNPJ make the call throw instead of picking one.
        string NoServidor() => amb.NoServidor("clientes/")?
            .Where(c => c.GetProperty("cnpj").GetString() == Cnpj).Select(c => c.GetRawText()).SingleOrDefault();
        // rede_id must be JSON null because no network was picked.
        Assert.True(await amb.EsperarAte(() => NoServidor() is { } c && c.Contains("\"segmento_id\": 451") && c.Contains("\"rede_id\": null")
            && c.Contains("\"contato@aurora.com.br\"") && c.Contains("\"(47) 3322-1100\"")
            && !amb.NoAparelho<Cliente>("select * from vendas_cliente where cnpj = ?", Cnpj).Single().CadastradoOffline), amb.Fim);
        // The device id is kept to prove that the edit updates this row and that the PUT carries
        // the same id.
        var id = amb.NoAparelho<Cliente>("select * from vendas_cliente where cnpj = ?", Cnpj).Single().Id;

        // Edited in the same form (its CNPJ typed again, a tap on the lookup runs it once: one card), it keeps its id and
        // shows the change on reopening; Sincronizar sends it (PUT).
        await AbrirClientes(amb);
        await amb.Comandos($"item listView {amb.Posicao(Nome)}", "tocar floatingActionButton", "esperar 1",
            "digitar editText_informacoes_adicionais Entregar somente pela tarde", $"digitar editText_cpfCnpj {Cnpj}", "tela");
        await amb.Comandos($"tocarnoitem rvLista {amb.Posicao("item_completar_dados")} text_acao", "esperar 1", "tela");
        // Regex.Matches counts every message card in the dump; exactly one means the lookup's
        // answer was not shown twice.
        Assert.Single(Regex.Matches(amb.UltimaTela, "tv_info_message_card_mensagem"));
        await amb.Comandos("menu Salvar", "tocar floatingActionButton", "esperar 1", "tela");
        Assert.Contains("editText_informacoes_adicionais TextInputEditText \"Entregar somente pela tarde\"", amb.UltimaTela);
        // An unchanged id shows the save updated the existing row. Single also fails if a second
        // row with this CNPJ appeared.
        Assert.Equal(id, amb.NoAparelho<Cliente>("select * from vendas_cliente where cnpj = ?", Cnpj).Single().Id);
        // Two backs leave the reopened form and the detail to reach the list.
        await amb.Comandos("voltar", "voltar", "tela");
        await amb.NaTela("ListagemClientes");
        await Sincronizar(amb);
        // The trailing comma stops a longer id from matching: for id 12, the text "\"id\": 123,"
        // does not contain "\"id\": 12,".
        Assert.True(await amb.EsperarAte(() => NoServidor() is { } c && c.Contains($"\"id\": {id},")
            && c.Contains("\"observacao\": \"Entregar somente pela tarde\"")), $"servidor: {NoServidor()}\n" + amb.Fim);
        amb.SemQuebra();
    }

    // A company (type J, the only one whose form shows SUFRAMA) keeps the SUFRAMA typed in the new form.
    [Fact(Timeout = Limite)]
    public async Task Suframa_da_pessoa_juridica_fica_no_cliente_do_formulario_novo()
    {
        const string Cnpj = "11222333000181";
        using var amb = await _fix.Aparelho("admin");
        await AbrirClientes(amb);
        await amb.Comandos("tocar fabNovaTarefa", "esperar 1", $"digitar editText_cpfCnpj {Cnpj}",
            "digitar editText_razaoSocial Distribuidora Manaus Ltda", "digitar editText_suframa 200123456", "menu Salvar", "esperar 1", "tela");
        await amb.NaTela("ListagemClientes");
        // Only the device row is read; this customer is never synced. Single fails if the save
        // left no row.
        Assert.Equal("200123456", amb.NoAparelho<Cliente>("select * from vendas_cliente where cnpj = ?", Cnpj).Single().Suframa);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Voltar_do_endereco_de_entrega_nao_repete_os_emails_e_telefones_no_formulario_antigo()
    {
        using var amb = await _fix.Aparelho("vendedor");
        await AbrirClientes(amb);
        // The delivery address screen is opened and left with voltar, returning to the old form.
        // The counts below catch contacts listed twice.
        await amb.Comandos($"item listView {amb.Posicao("\"Empório da Serra\"")}", "tocar floatingActionButton", "esperar 1",
            "tocar btEnderecoEntrega", "esperar 1", "voltar", "esperar 1", "tela");
        await amb.NaTela("EdicaoCliente");
        // Single over the whole dump requires exactly one e-mail field with this value.
        Assert.Single(Regex.Matches(amb.UltimaTela, "textbox EditText \"emporio@serra.com.br\""));
        // The parentheses are escaped so they match literally.
        Assert.Single(Regex.Matches(amb.UltimaTela, "textbox EditText \"\\(41\\) 3282-2000\""));
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Completar_dados_no_formulario_novo_consulta_o_cnpj_do_cliente_e_mostra_a_resposta()
    {
        using var amb = await _fix.Aparelho("admin");
        await AbrirClientes(amb);
        await amb.Comandos($"item listView {amb.Posicao("\"Mercado Central\"")}", "tocar floatingActionButton", "esperar 1", "tela");
        await amb.Comandos($"tocarnoitem rvLista {amb.Posicao("item_completar_dados")} text_acao", "esperar 1", "tela");
        // The message is matched only up to its first sentence with no closing quote, so any text
        // after it may vary.
        Assert.Contains("tv_info_message_card_mensagem TextView \"O CNPJ não foi encontrado na Receita Federal.", amb.UltimaTela);
        amb.SemQuebra();
    }
}
