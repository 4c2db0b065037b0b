// Account, options, reports and news, as a user walks them on the device: sign-up, the company choice at login,
// Opções (sandbox, internal settings, problem report, logout), Relatórios and the indicators, Novidades, the expiry
// alert, a blocked company or user, the update item of an outdated app, and the links handed to other apps. Tests
// that log in fresh or change what the server decides run on a server of their own.
using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using SQLite;
using Xunit;

namespace App.Tests;

/// <summary>
/// Tests here use the fixture's logged-in devices, the "conta" shared server, or an environment of
/// their own built by Preparar or inline.
/// </summary>
public class ContaTests : IClassFixture<Compartilhado>
{
    const int Limite = 120_000;
    readonly Compartilhado fix;

    public ContaTests(Compartilhado fix) => this.fix = fix;

    static async Task<Ambiente> Preparar()
    {
        // The time span is 10 000 ms under the xUnit timeout; the server is started before the
        // device.
        var amb = new Ambiente(TimeSpan.FromMilliseconds(Limite - 10_000));
        await amb.IniciarServidor();
        amb.IniciarAparelho();
        return amb;
    }

    /// <summary>
    /// Parses the server's data file again on each call, so the assertions see what the file holds
    /// at that moment.
    /// </summary>
    static JsonNode DadosDoServidor(Ambiente amb) => JsonNode.Parse(File.ReadAllText(amb.ArquivoServidor));

    /// <summary>
    /// Row of the device's collaborator table; only the name and the admin flag are mapped.
    /// </summary>
    [Table("vendas_colaborador")]
    class Colaborador
    {
        [Column("nome")] public string Nome { get; set; }
        [Column("administrador")] public bool Administrador { get; set; }
    }

    [Fact(Timeout = Limite)]
    public async Task Cadastro_mostra_os_erros_e_cria_a_empresa_com_o_administrador()
    {
        using var amb = await Preparar();
        // With password "123" and no name, the name error shows first; once a name is filled, the
        // short password is reported with its minimum of 6.
        await amb.Comandos("tocar tela_inicial_cadastrar", "digitar inputEmailEditText nova@conta.com.br",
            "digitar inputSenhaEditText 123", "tocar button_cadastro", "tela");
        Assert.Contains("input_nomeUsuarioLayout TextInputLayout (erro: Informe um nome.)", amb.UltimaTela);

        await amb.Comandos("digitar input_nomeUsuario Joana Nova", "tocar button_cadastro", "esperar", "tela");
        Assert.Contains("input_senhaLayout TextInputLayout (erro: A senha deve ter no mínimo 6 caracteres.)", amb.UltimaTela);

        // With a valid password the flow goes on through the distributor button, two list picks,
        // the company name and the phone, and ends on the order list.
        await amb.Comandos("digitar inputSenhaEditText segredo1", "tocar button_cadastro", "esperar", "tocar botao_distribuidor",
            "item lista_itens 0", "item lista_itens 0", "digitar pesquisa_nome_telefone_input_nomeEmpresa Comércio Novo Ltda",
            "digitar pesquisa_nome_telefone_telefone 41999887766", "tocar pesquisa_nome_telefone_btn", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");
        Assert.Contains("tv_nome_empresa TextView \"Comércio Novo Ltda\"", amb.UltimaTela);

        // Finds the new company in the server file by the name in its "empresa/" table; Single
        // fails if none or several match.
        var empresa = DadosDoServidor(amb)["empresas"].AsArray()
            .Single(e => (string)e["tabelas"]["empresa/"][0]["empresa"] == "Comércio Novo Ltda");
        // The new company has exactly one collaborator: the sign-up e-mail, flagged as admin.
        var admin = empresa["tabelas"]["colaboradores/"].AsArray().Single();
        Assert.Equal("nova@conta.com.br", (string)admin["email"]);
        Assert.True((bool)admin["administrador"]);
        // The device keeps a database per company, named by the company id; it is opened read-only
        // to check that the admin was also stored locally.
        var banco = Path.Combine(amb.DadosAparelho, "files", $"{(int)empresa["id"]}.db3");
        using (var db = new SQLiteConnection(banco, SQLiteOpenFlags.ReadOnly))
            Assert.Contains(db.Table<Colaborador>().ToList(), c => c.Nome == "Joana Nova" && c.Administrador);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Login_em_duas_empresas_escolhe_a_segunda_e_volta_pela_cabecalho_do_menu()
    {
        using var amb = await Preparar();
        await amb.Comandos(Ambiente.Login("gestora@exemplo.com.br", "gestora123"));
        // Index 1 picks the second company in the dialog.
        await amb.EsperarAte(() => amb.UltimaTela.Contains("AlertDialog \"Escolha a empresa\""));
        await amb.Comandos("item android:list 1", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");   // no beta rows for her in company 2
        Assert.Contains("tv_nome_empresa TextView \"Representações Litoral Ltda\"", amb.UltimaTela);

        // The menu header opens the company list; choosing the other company switches back, and
        // the polled name confirms the change.
        await amb.Comandos("menu home", "tocar headerView", "tela");
        await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Distribuidora Exemplo Ltda\"")}", "esperar", "tela");
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("tv_nome_empresa TextView \"Distribuidora Exemplo Ltda\"")), amb.Fim);
        await amb.NaTela("ListagemPedidos2");
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Opcoes_relatorio_de_problema_modo_sandbox_e_logout()
    {
        // A device on the "conta" shared server, with 5 000 ms of slack under the limit.
        using var amb = await (await ServidorCompartilhado.Obter("conta")).Aparelho("vendedor", TimeSpan.FromMilliseconds(Limite - 5_000));
        // Builds n identical tap commands; Tocar("logoEmpresa", 10) gives ten "tocar logoEmpresa".
        string[] Tocar(string alvo, int vezes) => Enumerable.Repeat("tocar " + alvo, vezes).ToArray();
        async Task AbrirOpcoes()
        {
            await amb.DoMenu("Opções");
            await amb.NaTela("Opcoes");
        }

        // Five taps on the version send the problem report to S3 (the server keeps it).
        await AbrirOpcoes();
        await amb.Comandos(Tocar("mensagemVersao", 5));
        // The report is done when the toast line appears in amb.Saida; a zipped .db3 must then
        // exist under the server's storage folder for that bucket.
        Assert.True(await amb.EsperarAte(() => amb.Saida.Contains("» Toast: Pronto.")), amb.Fim);
        var relatorios = Path.Combine(amb.ArquivoServidor + ".arquivos", "s3", "bucket-relatorios-mobile", "1");
        Assert.NotEmpty(Directory.GetFiles(relatorios, "*.db3.zip"));

        // Ten taps on the logo: the internal settings; sandbox on restarts the app logged out.
        await amb.Comandos(Tocar("logoEmpresa", 10).Append("tela").ToArray());
        await amb.NaTela("ConfiguracoesInternasActivity");
        Assert.Contains("Label_Texto_Sandbox TextView \"Entrar em modo sandbox\"", amb.UltimaTela);
        // Confirming restarts on the start screen, so the rep logs in again, and the settings then
        // offer to leave sandbox.
        await amb.Comandos("tocar sandboxButton", "tocar btnDialogSim", "esperar", "tela");
        await amb.NaTela("TelaInicialActivity");
        await amb.Comandos(Ambiente.Login("vendedor@exemplo.com.br", "vendas123"));
        await amb.NaTela("ListagemPedidos2");
        await AbrirOpcoes();
        await amb.Comandos(Tocar("logoEmpresa", 10).Append("tela").ToArray());
        Assert.Contains("Label_Texto_Sandbox TextView \"Sair do modo sandbox\"", amb.UltimaTela);

        // Logout, then in again.
        await amb.Comandos("voltar", "tocar botaoLogout", "tocar btnDialogSim", "esperar", "tela");
        await amb.NaTela("TelaInicialActivity");
        await amb.Comandos(Ambiente.Login("vendedor@exemplo.com.br", "vendas123"));
        await amb.NaTela("ListagemPedidos2");
        amb.SemQuebra();
    }

    /// <summary>An order sent as the sales rep (POST pedidos/, as the phone sends it).</summary>
    static async Task EnviarPedido(Ambiente amb, decimal quantidade)
    {
        // Posts as the phone would: a new UniqueID on each call, client 100, represented company
        // 10, and product 200 at 12.5 a unit with status "2", the status LinhaDoMes counts.
        var post = new HttpRequestMessage(HttpMethod.Post, amb.Api + "pedidos/")
        {
            Content = new StringContent(JsonSerializer.Serialize(new
            {
                UniqueID = Guid.NewGuid().ToString(), ClienteID = 100, RepresentadaID = 10, Status = "2",
                Itens = new[] { new { ItemProdutoID = 200, ItemQuantidade = quantidade, ItemPrecoFinal = 12.5m } },
            }), Encoding.UTF8, "application/json"),
        };
        // Basic authentication of the sales rep, plus the company header set to 1.
        post.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes("vendedor@exemplo.com.br:vendas123")));
        post.Headers.Add("TORBETEC-EMPRESA", "1");
        (await amb.Http.SendAsync(post)).EnsureSuccessStatusCode();
    }

    /// <summary>This month's line as the indicators page shows it: the sales rep's concluded orders in the server's data.</summary>
    static string LinhaDoMes(Ambiente amb)
    {
        // Builds the row from the server's data instead of fixed figures: orders with status "2",
        // creator 2 and an issue date starting with this month as yyyy-MM.
        var mes = DateTime.Now.ToString("yyyy-MM");
        var pedidos = amb.NoServidor("pedidos_online/").Where(p => p.GetProperty("status").GetString() == "2"
            && p.GetProperty("criador_id").GetInt32() == 2 && p.GetProperty("data_emissao").GetString().StartsWith(mes)).ToList();
        var total = pedidos.Sum(p => p.GetProperty("total").GetDecimal());
        // Count and total in pt-BR format; two orders totalling 62.5 give "2 R$ 62,50", and 1234.5
        // would read "1.234,50".
        return $"| {mes} {pedidos.Count} R$ {total.ToString("N2", new CultureInfo("pt-BR"))}";
    }

    [Fact(Timeout = Limite)]
    public async Task Relatorios_abre_os_indicadores_e_passa_os_da_web_ao_navegador()
    {
        using var amb = await (await ServidorCompartilhado.Obter("conta")).Aparelho("vendedor");
        // Sends one order first, so this month has at least one order with status "2".
        await EnviarPedido(amb, 3);
        await amb.DoMenu("Relatórios e comissões");
        await amb.NaTela("Relatorios");
        var tela = amb.UltimaTela;
        // Taps the three web reports and the web-app button; each one hands an address to the
        // browser, and the handoff is logged in amb.Saida.
        await amb.Comandos($"item relatorioRecyclerView {amb.Posicao("\"Relatório de vendas\"")}",
            $"item relatorioRecyclerView {amb.Posicao("\"Produtos mais vendidos\"")}", $"item relatorioRecyclerView {amb.Posicao("\"Comissões\"")}",
            "tocar buttonWebApp");
        Assert.Contains("» [Navegador] abrir https://app.plataforma-vendas.example/distribuidora-exemplo/relatorios/vendas/", amb.Saida);
        Assert.Contains("» [Navegador] abrir https://app.plataforma-vendas.example/distribuidora-exemplo/indicadores/produtos-mais-vendidos/", amb.Saida);
        Assert.Contains("» [Navegador] abrir https://app.plataforma-vendas.example/distribuidora-exemplo/comissoes", amb.Saida);
        // The root address is matched together with its line end after \r is removed, so it cannot
        // match the longer addresses above that share its start.
        Assert.Contains("» [Navegador] abrir https://app.plataforma-vendas.example/distribuidora-exemplo/\n", amb.Saida.Replace("\r", ""));

        // Dumps the screen again before the next row lookup.
        await amb.Comandos("tela");
        await amb.Comandos($"item relatorioRecyclerView {amb.Posicao("\"Indicadores\"")}", "esperar", "tela");
        await amb.NaTela("IndicadoresOnlineActivity");
        Assert.Contains(LinhaDoMes(amb), amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Indicadores_do_menu_da_lista_de_pedidos_mostram_os_numeros_do_servidor()
    {
        using var amb = await (await ServidorCompartilhado.Obter("conta")).Aparelho("vendedor");
        // Two units this time; the month line is computed after the send, so it includes this
        // order.
        await EnviarPedido(amb, 2);
        await amb.NaTela("ListagemPedidos2");
        await amb.Comandos("menu Indicadores", "esperar", "tela");
        await amb.NaTela("IndicadoresOnlineActivity");
        // The indicators list the rep by name.
        Assert.Contains("| Rui Representante", amb.UltimaTela);
        Assert.Contains(LinhaDoMes(amb), amb.UltimaTela);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Novidades_lidas_zeram_o_contador()
    {
        using var amb = await fix.Aparelho("vendedor");
        await amb.Comandos("menu home", "tela");
        // Two unread news items show as badge 2 beside the menu entry.
        Assert.Contains("item_menu_lista_titulo TextView \"Novidades\" | item_menu_lista_badge TextView \"2\"", amb.UltimaTela);
        await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Novidades\"")}", "esperar", "tela");
        // The dump starts with the activity's name line because the screen has no title.
        Assert.StartsWith("== WebViewActivity ==", amb.UltimaTela);   // no title
        Assert.Contains("| Agora o valor do frete aparece no PDF do pedido.", amb.UltimaTela);

        // Back marks them read; the menu built next (another screen, or the app's next start) has no badge.
        await amb.Comandos("voltar", "menu home", "tela");
        // Going to another screen rebuilds the menu.
        await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Clientes\"")}", "menu home", "tela");
        await amb.NaTela("ListagemClientes");
        // The title followed directly by a line end means no badge is drawn beside it.
        Assert.Matches("#\\d+ item_menu_lista_icone ImageView \\| item_menu_lista_titulo TextView \"Novidades\"\n", amb.UltimaTela);
        // After Sair the account database is read, and the unread-news preference must be the
        // string "0".
        await amb.Sair();
        using (var db = new SQLiteConnection(Path.Combine(amb.DadosAparelho, "files", "MulticontasBD.db3"), SQLiteOpenFlags.ReadOnly))
            Assert.Equal("0", db.ExecuteScalar<string>("select valor from preferencias where chave = ?", "ChaveTotalDeNovidadesNaoLidas1"));
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Administradora_em_teste_ve_o_aviso_de_vencimento_e_o_link_de_pagamento()
    {
        // A fresh login as the admin of two companies; the second one is in its trial.
        using var amb = await Preparar();
        await amb.Comandos(Ambiente.Login("gestora@exemplo.com.br", "gestora123"));
        await amb.EsperarAte(() => amb.UltimaTela.Contains("AlertDialog \"Escolha a empresa\""));
        await amb.Comandos("item android:list 1", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");
        // The trial notice can appear after the list is first drawn, so the screen is polled.
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("trial \"5 dias para o fim do seu período de testes\"")), amb.Fim);

        // The toolbar notice opens the plan's alert screen.
        await amb.Comandos("menu trial", "esperar", "tela");
        // The alert screen shows 5 in both the counter and the title, and its payment button hands
        // off to the browser.
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.StartsWith("== AlertaDeVencimentoActivity ==")), amb.Fim);   // no title
        Assert.Contains("diasRestantesTextView TextView \"5\"", amb.UltimaTela);
        Assert.Contains("tituloSeuPlanoVence TextView \"Seu plano vence em 5 dias\"", amb.UltimaTela);
        await amb.Comandos("tocar botaoEfetuarPagamento");
        Assert.Contains("» [Navegador] abrir https://app.plataforma-vendas.example/representacoes-litoral/efetuar_pagamento/", amb.Saida);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Sincronizar_com_empresa_ou_usuario_bloqueado_mostra_a_mensagem()
    {
        // A logged-in sales rep's phone, and the shared server's data as the office would leave it blocked.
        string modelo, dados;
        // Logs a rep in through the fixture, closes the app, moves its device data to a temp
        // folder as a model and keeps the server data as text.
        using (var logado = await fix.Aparelho("vendedor"))
        {
            await logado.Sair();
            modelo = Path.Combine(Path.GetTempPath(), "conta-" + Guid.NewGuid().ToString("N"));
            Directory.Move(logado.DadosAparelho, modelo);
            dados = File.ReadAllText(logado.ArquivoServidor);
        }
        try
        {
            // Each call builds a new environment, parses the saved data, applies the block and
            // writes the file before the server starts, then copies the model before the device
            // starts.
            async Task<string> Sincronizar(Action<JsonNode> bloquear)
            {
                // 50 s each, so the two calls take at most 100 s of the 120 s limit.
                using var amb = new Ambiente(TimeSpan.FromSeconds(50));
                var json = JsonNode.Parse(dados);
                bloquear(json);
                File.WriteAllText(amb.ArquivoServidor, json.ToJsonString());
                await amb.IniciarServidor();
                Copiar(modelo, amb.DadosAparelho);
                amb.IniciarAparelho();
                await amb.Comandos("menu home", "tela");
                // The message comes with the tap; no more commands after it (the blocked user's phone stays busy).
                await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Sincronizar\"")}");
                // Waits for any dialog in the dump; the caller checks the returned dump.
                await amb.EsperarAte(() => amb.UltimaTela.Contains("diálogo"));
                amb.SemQuebra();
                return amb.UltimaTela;
            }

            // First the first company in the file is blocked, then, in a separate environment, the
            // rep's user.
            var empresa = await Sincronizar(d => d["empresas"][0]["bloqueada"] = true);
            Assert.Contains("tv_sincronizacao_descricao TextView \"O sistema está bloqueado. Entre em contato com os administradores do sistema.\"", empresa);
            var usuario = await Sincronizar(d => d["usuarios"].AsArray().Single(u => (string)u["email"] == "vendedor@exemplo.com.br")["bloqueado"] = true);
            Assert.Contains("android:message TextView \"Seu usuário está bloqueado. Entre em contato com o administrador da conta.\"", usuario);
        }
        finally { Directory.Delete(modelo, true); }
    }

    /// <summary>
    /// Copies the files, then recurses into subfolders; File.Copy without overwrite throws if a
    /// file already exists at the target.
    /// </summary>
    static void Copiar(string de, string para)
    {
        Directory.CreateDirectory(para);
        foreach (var f in Directory.GetFiles(de)) File.Copy(f, Path.Combine(para, Path.GetFileName(f)));
        foreach (var d in Directory.GetDirectories(de)) Copiar(d, Path.Combine(para, Path.GetFileName(d)));
    }

    [Fact(Timeout = Limite)]
    public async Task Versao_minima_acima_da_do_aparelho_mostra_a_recomendada_e_atualizar_abre_a_loja()
    {
        // The office asks for version 2 at least and recommends 3; the phone runs 1 (the manifest's).
        var dados = JsonNode.Parse(File.ReadAllText((await ServidorCompartilhado.Obter()).ArquivoServidor));
        // The first company's mobile version row, whose values are strings.
        var versao = dados["empresas"][0]["tabelas"]["controle-versao-mobile/"][0];
        versao["android_versao_minima"] = "2";
        versao["android_versao_recomendada"] = "3";
        // A fresh environment whose server receives the edited data before it starts.
        using var amb = new Ambiente(TimeSpan.FromMilliseconds(Limite - 10_000));
        File.WriteAllText(amb.ArquivoServidor, dados.ToJsonString());
        await amb.IniciarServidor();
        amb.IniciarAparelho();
        await amb.Comandos(Ambiente.Login("vendedor@exemplo.com.br", "vendas123"));
        await amb.NaTela("ListagemPedidos2");

        await amb.Comandos("menu home", "tela");
        // The update entry carries the recommended version, 3, as its description.
        Assert.Contains("item_menu_lista_titulo TextView \"Atualizar aplicativo\" | item_menu_lista_descricao TextView \"3\"", amb.UltimaTela);
        await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Atualizar aplicativo\"")}", "esperar");
        Assert.Contains("» [Loja] abrir market://details?id=app.droid", amb.Saida);
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Compartilhar_fale_conosco_e_os_links_do_login_vao_aos_outros_apps()
    {
        using var amb = await fix.Aparelho("vendedor");
        await amb.Comandos("menu home", "tela");
        // "Compartilhar" hands off to the store, and "menu home" reopens the menu for the next
        // entry.
        await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Compartilhar aplicativo\"")}", "menu home", "tela");
        await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Fale com a gente! :)\"")}", "tela");
        await amb.NaTela("FaleConosco");
        // The three contact links each hand off to another app, logged in amb.Saida together with
        // the store line.
        await amb.Comandos("tocar linkChatLayout", "tocar linkEmailLayout", "tocar linkTelefoneLayout");
        Assert.Contains("» [Loja] abrir market://details?id=app.droid", amb.Saida);
        Assert.Contains("» [Navegador] abrir https://app.empresa.example", amb.Saida);
        Assert.Contains("» [E-mail] enviar para mailto:contato@empresa.example", amb.Saida);
        Assert.Contains("» [Telefone] discar tel:00000000000", amb.Saida);

        // Logged out, the login screen's password recovery and privacy notice.
        await amb.Comandos("menu home", "tela");
        // Logs out through Opções, opens the login screen, then its password-recovery link and
        // privacy notice; the dump confirms the login screen is still shown.
        await amb.Comandos($"item rv_menu_lista_de_itens {amb.Posicao("\"Opções\"")}", "tocar botaoLogout", "tocar btnDialogSim",
            "tocar tela_inicial_logar", "tocar textViewRecuperarSenha", "esperar 1", "tocar avisoDePrivacidade", "tela");
        await amb.NaTela("LoginUsuario");
        Assert.Contains("» [Navegador] abrir https://app.plataforma-vendas.example/reenvio-senha/", amb.Saida);
        Assert.Contains("» [Navegador] abrir https://docs.google.com/viewer?url=https://privacy.example/documentos/aviso-de-privacidade.pdf", amb.Saida);
        amb.SemQuebra();
    }
}
