// From a customer's detail (Clientes, the customer), on the device from the app's start: contacts,
// additional addresses, credit limit, invoices, B2B access, and a new order / a visit for that customer. The results
// are read where they land: the phone's database, the server's data, the screen. These tests change seed customers
// (contacts, addresses, a B2B access), so they run on a server of their own ("clientes-detalhe").
using System.Text.Json;
using SQLite;
using Xunit;

namespace App.Tests;

/// <summary>
/// Each test gets its own device from the shared "clientes-detalhe" server and finds its data where
/// it lands: the phone's SQLite file, the server's JSON file, or the last printed screen.
/// </summary>
public class ClientesDetalheTests
{
    /// <summary>
    /// xUnit reads Fact Timeout in milliseconds, so each test may run for two minutes.
    /// </summary>
    const int Limite = 120_000;

    static async Task<Ambiente> Aparelho(string usuario) =>
        await (await ServidorCompartilhado.Obter("clientes-detalhe")).Aparelho(usuario);

    /// <summary>From the order list: side menu Clientes, then the customer's detail.</summary>
    static async Task AbrirCliente(Ambiente amb, string nome)
    {
        // Prints the screen first so UltimaTela shows the current state before the drawer check
        // reads it.
        await amb.Comandos("tela");
        // The drawer may be closed (the administrator's order list): its toolbar button opens it.
        if (!amb.UltimaTela.Contains("rv_menu_lista_de_itens")) await amb.Comandos("tocar toolBar");
        // Row 1 of the side menu is Clientes; the trailing "tela" prints the list so Posicao can
        // find the customer's row.
        await amb.Comandos("item rv_menu_lista_de_itens 1", "tela");
        // Posicao fails the test, with the end of the output, if the name is not on the printed
        // list.
        await amb.Comandos($"item listView {amb.Posicao(nome)}");
        await amb.NaTela("DetalheCliente");
    }

    /// <summary>The side menu's Sincronizar from a screen with the drawer.</summary>
    static Task Sincronizar(Ambiente amb) => amb.Comandos("tocar toolBar", "item rv_menu_lista_de_itens 14");

    /// <summary>
    /// NoServidor returns null while the server rewrites its file; "?? new()" makes that an empty
    /// list, so FirstOrDefault gives a default JsonElement whose ValueKind is Undefined instead of
    /// throwing.
    /// </summary>
    static JsonElement ClienteNoServidor(Ambiente amb, int id) =>
        (amb.NoServidor("clientes/") ?? new()).FirstOrDefault(c => c.GetProperty("id").GetInt32() == id);

    /// <summary>
    /// Checking for an Object first means a missing customer or an unreadable file yields no
    /// contacts rather than a GetProperty exception.
    /// </summary>
    static IEnumerable<JsonElement> ContatosNoServidor(Ambiente amb, int id) =>
        ClienteNoServidor(amb, id) is { ValueKind: JsonValueKind.Object } c ? c.GetProperty("contatos").EnumerateArray() : Enumerable.Empty<JsonElement>();

    [Fact(Timeout = Limite)]
    public async Task Contato_criado_editado_e_excluido_vai_ao_servidor_na_sincronizacao()
    {
        // Only an administrator may delete a contact.
        using var amb = await Aparelho("admin");
        // The administrator's order list is ListagemPedidosActivity; the salesperson's is
        // ListagemPedidos2.
        await amb.NaTela("ListagemPedidosActivity");
        await AbrirCliente(amb, "Quitanda do João");

        // Tab 1 is the contacts tab; the final "tela" prints the result so the next Posicao can
        // read the new row.
        await amb.Comandos("item tabs 1", "tocar floatingActionButton", "digitar editTextNome Carla Caixa", "digitar editTextCargo Caixa",
            "digitar textbox carla@quitanda.com.br", "menu Salvar", "tela");
        // Tapping the card of the contact's row opens it for editing, and only the role is
        // changed.
        await amb.Comandos($"tocarnoitem listagemContatos {amb.Posicao("Carla Caixa")} cardContato", "digitar editTextCargo Gerente", "menu Salvar", "tela");
        Assert.Contains("tvCargoContato TextView \"Gerente\" | tvNomeContato TextView \"Carla Caixa\"", amb.UltimaTela);

        await amb.Comandos("voltar");
        // Sincronizar needs a screen with the drawer, so "voltar" first leaves the customer's
        // detail.
        await Sincronizar(amb);
        // EsperarAte lets the app run a second at a time and gives up about five seconds before
        // the deadline; on false, the assert message is the end of the output.
        Assert.True(await amb.EsperarAte(() => ContatosNoServidor(amb, 102).Any(c => c.GetProperty("nome").GetString() == "Carla Caixa")), amb.Fim);
        var contato = ContatosNoServidor(amb, 102).Single(c => c.GetProperty("nome").GetString() == "Carla Caixa");
        Assert.Equal("Gerente", contato.GetProperty("cargo").GetString());
        Assert.Equal("carla@quitanda.com.br", contato.GetProperty("emails")[0].GetProperty("email").GetString());

        // After the sync the detail is reopened; AbrirCliente reopens the drawer if needed.
        await AbrirCliente(amb, "Quitanda do João");
        await amb.Comandos("item tabs 1", "tela");
        // Deleting asks for confirmation, so btnDialogSim must follow botaoExcluir.
        await amb.Comandos($"tocarnoitem listagemContatos {amb.Posicao("Carla Caixa")} cardContato", "tocar botaoExcluir", "tocar btnDialogSim", "tela");
        Assert.Contains("tvSemContatos", amb.UltimaTela);
        await amb.Comandos("voltar");
        await Sincronizar(amb);
        // Requiring the customer to be present keeps a null read of the file from passing as "no
        // contacts".
        Assert.True(await amb.EsperarAte(() => ClienteNoServidor(amb, 102).ValueKind == JsonValueKind.Object && !ContatosNoServidor(amb, 102).Any()), amb.Fim);
        amb.SemQuebra();
    }

    /// <summary>
    /// sqlite-net maps these properties onto the phone's table; Rua is read from the "endereco"
    /// column.
    /// </summary>
    [Table("vendas_cliente_enderecos_adicionais")]
    class Endereco
    {
        [Column("id")] public int Id { get; set; }
        [Column("cliente_id")] public int ClienteId { get; set; }
        [Column("endereco")] public string Rua { get; set; }
        [Column("complemento")] public string Complemento { get; set; }
        [Column("cep")] public string Cep { get; set; }
        [Column("estado")] public string Estado { get; set; }
    }

    [Fact(Timeout = Limite)]
    public async Task Endereco_adicional_recusa_CEP_invalido_e_e_criado_editado_e_sincronizado()
    {
        using var amb = await Aparelho("vendedor");
        await amb.NaTela("ListagemPedidos2");
        await AbrirCliente(amb, "Empório da Serra");
        // The CEP "8306" has too few digits, so the first save must be refused.
        await amb.Comandos("tocar floatingActionButton", "tocar btEnderecoEntrega", "tocar fabNovaTarefa",
            "digitar inputEnderecoAdicional Rua das Flores", "digitar inputNumeroEnderecoAdicional 45",
            "digitar inputCepEnderecoAdicional 8306", "digitar inputBairroEnderecoAdicional Centro",
            "digitar inputCidadeEnderecoAdicional São José dos Pinhais", "item inputEstadoEnderecoAdicional 16", "menu Salvar", "tela");
        // A refused save keeps the edit screen open, with the error on the CEP field.
        Assert.StartsWith("== EdicaoEnderecoAdicionalActivity", amb.UltimaTela);
        Assert.Contains("inputCepEnderecoAdicional EditText \"8306\" (dica: CEP) (erro: Informe um CEP válido.)", amb.UltimaTela);

        // Typed with a hyphen, the CEP is shown and stored as the digits 83005000.
        await amb.Comandos("digitar inputCepEnderecoAdicional 83005-000", "menu Salvar", "tela");
        Assert.StartsWith("== ListagemEnderecoDeEntregaActivity", amb.UltimaTela);
        // Tapping the list row reopens the address, and only the complement is added.
        await amb.Comandos($"item enderecosAdicionaisList {amb.Posicao("Rua das Flores")}", "digitar inputComplementoEnderecoAdicional Galpão 2", "menu Salvar", "tela");
        Assert.Contains("Rua das Flores, Galpão 2, 45, 83005000, Centro, São José dos Pinhais, PR", amb.UltimaTela);

        // Single also proves the edit changed the saved row rather than adding a second one.
        var noAparelho = amb.NoAparelho<Endereco>("select * from vendas_cliente_enderecos_adicionais where endereco = ?", "Rua das Flores").Single();
        // The state picked as item 16 is stored as "PR".
        Assert.Equal((101, "Galpão 2", "83005000", "PR"), (noAparelho.ClienteId, noAparelho.Complemento, noAparelho.Cep, noAparelho.Estado));

        await amb.Comandos("voltar", "voltar", "voltar");
        await Sincronizar(amb);
        // A local function, so each poll reads the server's file again.
        bool NoServidor() => (amb.NoServidor("enderecos_adicionais/") ?? new()).Any(e => e.GetProperty("endereco").GetString() == "Rua das Flores"
            && e.GetProperty("cliente_id").GetInt32() == 101 && e.GetProperty("complemento").GetString() == "Galpão 2");
        Assert.True(await amb.EsperarAte(NoServidor), amb.Fim);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Limite_de_credito_mostra_o_total_e_o_disponivel_do_servidor()
    {
        // Plan "O" and the beta "Mobile - Exibir limite de crédito no Android": the administrator has it.
        using var amb = await Aparelho("admin");
        await amb.NaTela("ListagemPedidosActivity");
        await AbrirCliente(amb, "Empório da Serra");
        await amb.Comandos($"item rvAbaDados {amb.Posicao("Limites de crédito")}");
        await amb.NaTela("LimiteCreditoActivity");

        // Seed: a limit of 500,00 and one order online (10 x 5,20), so 448,00 is available.
        var tela = amb.UltimaTela;
        // 10 × 5,20 = 52,00 is taken from 500,00, leaving 448,00.
        Assert.Contains("tvLabel TextView \"Limite disponível\" | tvTexto TextView \"R$ 448,00\"", tela);
        Assert.Contains("tvLabel TextView \"Limite total\" | tvTexto TextView \"R$ 500,00\"", tela);
        Assert.Contains("tvNomeFantasia TextView \"Empório da Serra\"", tela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Notas_fiscais_listam_as_do_cliente_e_abrem_o_pdf_baixado()
    {
        using var amb = await Aparelho("admin");
        await amb.NaTela("ListagemPedidosActivity");
        await AbrirCliente(amb, "Mercado Central");
        await amb.Comandos($"item rvAbaDados {amb.Posicao("Notas Fiscais")}");
        await amb.NaTela("NotaFiscalActivity");
        // The invoice list fills after the screen opens, so the test waits for an invoice number
        // before checking one row.
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("000101")), amb.Fim);
        Assert.Contains("tv_numero_nota_fiscal TextView \"000117\" | tv_valor_total_nota_fiscal TextView \"R$ 830,00\"", amb.UltimaTela);

        // The same row number serves both taps below.
        var linha = amb.Posicao("000117");
        await amb.Comandos($"tocarnoitem rv_notasFiscais {linha} text_acao");
        // The device prints "»" lines when it hands something to another app, here the PDF reader.
        Assert.True(await amb.EsperarAte(() => amb.Saida.Contains("» [Leitor de PDF] abrir ")), amb.Fim);
        Assert.Contains("/000117.pdf (application/pdf)", amb.Saida);
        var pdf = Path.Combine(amb.DadosAparelho, "external", "files", "000117.pdf");
        // The downloaded file is read from the device's external files folder and must begin with
        // the PDF header.
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));

        await amb.Comandos($"tocarnoitem rv_notasFiscais {linha} iv_copiar_link_visualizar_nota_fiscal");
        // The copied link points at the test server's own address and port.
        Assert.Matches(@"» Copiado para a área de transferência: http://127\.0\.0\.1:\d+/files/nota-1-\d+\.pdf", amb.Saida);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Nota_fiscal_sem_leitor_de_pdf_oferece_a_loja_no_botao_sim()
    {
        // The device starts with an option that leaves it without a PDF reader, which is why the
        // app should show "Nenhum leitor encontrado!".
        using var amb = await (await ServidorCompartilhado.Obter("clientes-detalhe")).Aparelho("admin", opcoes: "--sem \"Leitor de PDF\"");
        await amb.NaTela("ListagemPedidosActivity");
        await AbrirCliente(amb, "Mercado Central");
        await amb.Comandos($"item rvAbaDados {amb.Posicao("Notas Fiscais")}");
        await amb.NaTela("NotaFiscalActivity");
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("000117")), amb.Fim);
        await amb.Comandos($"tocarnoitem rv_notasFiscais {amb.Posicao("000117")} text_acao");
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("Nenhum leitor encontrado!")), amb.Fim);

        await amb.Comandos("tocar btnDialogSim");
        Assert.Contains("» [Loja] abrir market://details?id=", amb.Saida);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Acesso_b2b_criado_para_os_emails_marcados_e_enviado_pelo_whatsapp()
    {
        using var amb = await Aparelho("vendedor");
        await amb.NaTela("ListagemPedidos2");
        await AbrirCliente(amb, "Mercado Central");
        await amb.Comandos($"item rvAbaDados {amb.Posicao("Criar acesso ao e-commerce")}");
        await amb.NaTela("ClienteAcessoB2B");
        // This address starts checked; the tap below unchecks it, so the access must go to the
        // other e-mail only.
        Assert.Contains("CheckBox \"paula@mercadocentral.com.br\" [marcado]", amb.UltimaTela);

        await amb.Comandos("tocar \"paula@mercadocentral.com.br\"", "tocar botaoCriarAcessoB2B");
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("textoSenhaB2B")), amb.Fim);
        // Captures the word characters after "Senha: " as the generated password.
        var senha = System.Text.RegularExpressions.Regex.Match(amb.UltimaTela, "textoSenhaB2B TextView \"Senha: (\\w+)\"").Groups[1].Value;

        using (var json = JsonDocument.Parse(File.ReadAllText(amb.ArquivoServidor)))
        {
            // B2B accesses sit beside the company's tables, not under "tabelas", so this reads the
            // file directly.
            var acessos = json.RootElement.GetProperty("empresas")[0].GetProperty("acessos_b2b").EnumerateArray()
                .Where(a => a.GetProperty("cliente_id").GetInt32() == 100).ToList();
            // Single also asserts that exactly one access was created for customer 100.
            Assert.Equal(("compras@mercadocentral.com.br", senha),
                (acessos.Single().GetProperty("email").GetString(), acessos.Single().GetProperty("senha").GetString()));
        }

        await amb.Comandos("tocar botaoEnviarWhatsappB2B");
        Assert.Contains($"» [WhatsApp] enviar (text/plain) text: Olá!", amb.Saida);
        // Searching only after the last WhatsApp line ties the password to that message.
        Assert.Contains($"Senha: {senha}", amb.Saida[amb.Saida.LastIndexOf("» [WhatsApp]")..]);
        amb.SemQuebra();
    }

    /// <summary>
    /// Only the columns the assertion reads are mapped.
    /// </summary>
    [Table("clientes_atendimento")]
    class Atendimento
    {
        [Column("id")] public int Id { get; set; }
        [Column("cliente_id")] public int ClienteId { get; set; }
    }

    [Fact(Timeout = Limite)]
    public async Task Pedido_e_atendimento_abertos_do_cliente_ja_vem_com_ele()
    {
        using var amb = await Aparelho("vendedor");
        await amb.NaTela("ListagemPedidos2");
        await AbrirCliente(amb, "Mercado Central");
        // The fixed button on the detail opens a new order with the customer already filled in.
        await amb.Comandos("tocar botaoFixoCriarPedido");
        await amb.NaTela("EdicaoPedido");
        Assert.Contains("botao_label_duplo_valor_primario TextView \"Mercado Central\"", amb.UltimaTela);

        await amb.Comandos("voltar");
        await amb.NaTela("ListagemPedidos2");
        await AbrirCliente(amb, "Mercado Central");
        await amb.Comandos("tocar registrarAtendimentoView");
        await amb.NaTela("EdicaoAtendimento");
        await amb.Comandos("menu Salvar");
        await amb.NaTela("DetalheCliente");
        // Reads the whole table from the phone's file; customer 100 is Mercado Central.
        Assert.Contains(amb.NoAparelho<Atendimento>(), a => a.ClienteId == 100);
        amb.SemQuebra();
    }
}
