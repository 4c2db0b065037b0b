// The start path, as a sales rep walks it on the device: welcome screen, login, first full sync, order list,
// and the side menu's sync afterwards. The login tests have their own server (seeded data) and device data folder;
// the sync test starts logged in, on a shared server of its own (it renames seed customers the job tests read).
using System.Net.Http.Headers;
using System.Text;
using SQLite;
using Xunit;

namespace App.Tests;

public class InicioTests
{
    const int Limite = 150_000;
    const string Email = "vendedor@exemplo.com.br";

    static string[] Login(string senha) => Ambiente.Login(Email, senha);

    static async Task<Ambiente> Preparar()
    {
        var amb = new Ambiente(TimeSpan.FromMilliseconds(Limite - 10_000));
        await amb.IniciarServidor();
        amb.IniciarAparelho();
        return amb;
    }

    [Table("vendas_cliente")]
    class Cliente
    {
        [Column("id")] public int Id { get; set; }
        [Column("nome_fantasia")] public string NomeFantasia { get; set; }
    }

    static List<Cliente> ClientesNoAparelho(Ambiente amb) => amb.NoAparelho<Cliente>("select * from vendas_cliente order by id");

    [Fact(Timeout = Limite)]
    public async Task PrimeiroLogin_sincroniza_e_mostra_a_lista_de_pedidos()
    {
        using var amb = await Preparar();
        await amb.Comandos("tela");
        Assert.StartsWith("== TelaInicialActivity", amb.UltimaTela);

        await amb.Comandos(Login("vendas123"));

        await amb.NaTela("ListagemPedidos2");
        amb.SemQuebra();
        Assert.Contains(ClientesNoAparelho(amb), c => c.Id == 100 && c.NomeFantasia == "Mercado Central");
        Assert.Equal(4, ClientesNoAparelho(amb).Count);
    }

    [Fact(Timeout = Limite)]
    public async Task Senha_errada_mostra_o_erro_e_fica_no_login()
    {
        using var amb = await Preparar();
        await amb.Comandos(Login("senha-errada"));
        await amb.EsperarAte(() => amb.UltimaTela.Contains("AlertDialog"));

        var tela = amb.UltimaTela;
        Assert.StartsWith("== LoginUsuario", tela);
        Assert.Contains("AlertDialog \"Erro\"", tela);
        Assert.Contains("E-mail ou senha incorretos", tela);

        await amb.Comandos("botao positivo", "tela");
        tela = amb.UltimaTela;
        Assert.StartsWith("== LoginUsuario", tela);
        Assert.Contains($"inputEmailEditText TextInputEditText \"{Email}\"", tela);
        Assert.False(File.Exists(amb.BancoDoApp) && ClientesNoAparelho(amb).Count > 0, "nada devia ser sincronizado");
        amb.SemQuebra();
    }

    [Fact(Timeout = Limite)]
    public async Task Sincronizar_do_menu_envia_o_que_mudou_no_aparelho_e_traz_o_que_mudou_no_servidor()
    {
        using var amb = await (await ServidorCompartilhado.Obter("sincronizacao")).Aparelho("vendedor");
        await amb.NaTela("ListagemPedidos2");

        // The office renames a customer after the first sync (the server's upload API, as its web app would).
        var put = new HttpRequestMessage(HttpMethod.Put, amb.Api + "clientes/101/")
        {
            Content = new StringContent("{\"nome_fantasia\": \"Empório Novo\"}", Encoding.UTF8, "application/json"),
        };
        put.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"{Email}:vendas123")));
        put.Headers.Add("TORBETEC-EMPRESA", "1");
        (await amb.Http.SendAsync(put)).EnsureSuccessStatusCode();

        // The rep renames another one on the phone: side menu > Clientes > the customer > edit > save, back to the list.
        await amb.DoMenu("Clientes");
        await amb.Comandos($"item listView {amb.Posicao("\"Mercado Central\"")}", "tocar floatingActionButton",
            "digitar inputNomeFantasia Mercado Centro", "menu botao_salvar", "voltar", "tela");
        await amb.NaTela("ListagemClientes");

        // The side menu's "Sincronizar".
        await amb.DoMenu("Sincronizar");

        bool Chegou() => ClientesNoAparelho(amb).Any(c => c.Id == 101 && c.NomeFantasia == "Empório Novo");
        Assert.True(await amb.EsperarAte(() => Chegou() && NoServidor(amb, 100) == "Mercado Centro"),
            $"servidor: {NoServidor(amb, 100)}; aparelho: {string.Join(", ", ClientesNoAparelho(amb).Select(c => c.NomeFantasia))}\n" + amb.Fim);
        await amb.NaTela("ListagemPedidos2");   // a sync that ends well goes back to the orders
        amb.SemQuebra();
    }

    /// <summary>A customer's nome_fantasia in the server's data file (null while it is being rewritten).</summary>
    static string NoServidor(Ambiente amb, int id) => amb.NoServidor("clientes/")?
        .Where(c => c.GetProperty("id").GetInt32() == id).Select(c => c.GetProperty("nome_fantasia").GetString()).FirstOrDefault();
}
