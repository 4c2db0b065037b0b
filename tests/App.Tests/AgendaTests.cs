// The agenda's jobs as a sales rep does them on the device, from the order list: the list with its periods, tabs and
// the overdue button; a new event; the detail's edit and the list's delete; a visit and its result; check-in with the
// phone's location; the reminder's alarm and notification, again after a reboot; each checked in the phone's database,
// on the screen and, after the side menu's Sincronizar, in the server's data. Tests that change the seed's events run on
// a server of their own ("agenda"); the others on the shared one.
using System.Text.RegularExpressions;
using SQLite;
using Xunit;

namespace App.Tests;

public class AgendaTests : IClassFixture<Compartilhado>
{
    const int Limite = 150_000;
    readonly Compartilhado _fix;

    public AgendaTests(Compartilhado fix) => _fix = fix;

    static async Task<Ambiente> NaAgenda(Task<Ambiente> aparelho)
    {
        var amb = await aparelho;
        await amb.NaTela("ListagemPedidos2");
        await amb.DoMenu("Agenda");
        await amb.NaTela("ListagemAgenda");
        return amb;
    }

    /// <summary>On the server of the tests that change the seed's events.</summary>
    static async Task<Ambiente> NaAgendaPropria(string opcoes = null) =>
        await NaAgenda((await ServidorCompartilhado.Obter("agenda")).Aparelho("vendedor", opcoes: opcoes));

    static Task Sincronizar(Ambiente amb) => amb.DoMenu("Sincronizar");

    [Table("agenda_evento")]
    class Evento
    {
        [Column("id")] public int Id { get; set; }
        [Column("cliente_id")] public int? ClienteId { get; set; }
        [Column("data_evento")] public string DataEvento { get; set; }
        [Column("descricao")] public string Descricao { get; set; }
        [Column("realizado")] public bool Realizado { get; set; }
        [Column("excluido")] public bool Excluido { get; set; }
    }

    [Table("clientes_atendimento")]
    class Atendimento
    {
        [Column("id")] public int Id { get; set; }
        [Column("cliente_id")] public int ClienteId { get; set; }
        [Column("evento_id")] public int? EventoId { get; set; }
        [Column("resultado_id")] public int? ResultadoId { get; set; }
        [Column("descricao")] public string Descricao { get; set; }
    }

    [Table("clientes_checkincheckout")]
    class CheckIn
    {
        [Column("atendimento_id")] public int AtendimentoId { get; set; }
        [Column("tipo")] public int Tipo { get; set; }
        [Column("latitude")] public double Latitude { get; set; }
        [Column("longitude")] public double Longitude { get; set; }
    }

    /// <summary>A row of one of the server's tables with that value in that field (null while the file is rewritten).</summary>
    static System.Text.Json.JsonElement? NoServidor(Ambiente amb, string tabela, string campo, string valor) =>
        amb.NoServidor(tabela)?.Where(e => e.TryGetProperty(campo, out var v) && v.ToString() == valor)
            .Select(e => (System.Text.Json.JsonElement?)e).FirstOrDefault();

    /// <summary>The new-event form: customer from the picker, date and time in their dialogs, details.</summary>
    static string[] PreencherEvento(Ambiente amb, DateTime quando, string detalhes) => new[]
    {
        "tocar data/0", $"digitar android:custom/0 {quando:yyyy-MM-dd}", "botao OK",
        "tocar hora/0", $"digitar android:custom/0 {quando:HH:mm}", "botao OK",
        $"digitar detalhes/0 {detalhes}",
    };

    static async Task EscolherCliente(Ambiente amb, string nome)
    {
        await amb.Comandos("tocar cliente", "esperar", "tela");
        await amb.NaTela("ListagemClientes");
        await amb.Comandos($"item listView {amb.Posicao($"\"{nome}\"")}", "esperar", "tela");
        await amb.NaTela("EdicaoEvento");
    }

    /// <summary>The rows of the scheduled list, without their numbers; none repeats the one above it (each event once).</summary>
    static List<string> Programados(Ambiente amb)
    {
        var linhas = Regex.Matches(amb.UltimaTela, @"#\d+ ([^\n]*itemProgramadoAgenda_cardView[^\n]*)").Select(m => m.Groups[1].Value).ToList();
        Assert.True(linhas.Zip(linhas.Skip(1)).All(p => p.First != p.Second), "linha repetida:\n" + amb.Fim);
        return linhas;
    }

    // The seed's events under their days (today's, the route's weekly ones, the recurrence's); the filter
    // by the route lists its events once each; a custom period (tomorrow to three days ahead) the two events in it, and a
    // tap on a row opens its event; "Último mês" leaves the list empty, the overdue button brings the overdue one, the
    // done tab shows its list.
    [Fact(Timeout = Limite)]
    public async Task Lista_mostra_os_eventos_por_periodo_os_atrasados_e_a_aba_de_realizados()
    {
        using var amb = await NaAgenda(_fix.Aparelho("vendedor"));
        var tela = amb.UltimaTela;
        Assert.Contains("\"Hoje, ", tela);
        Assert.Matches("#\\d+ [^\\n]*\"às 15:00\"[^\\n]*\"Quitanda do João\"", tela);
        Assert.Matches("#\\d+ [^\\n]*\"Roteiro Centro\"[^\\n]*\"Mercado Central\"", tela);
        Assert.DoesNotContain("\"Atacado Norte\"", tela);

        await amb.Comandos("menu action_filtro_agenda", "tocar roteiro/1", "item roteiro/1 1", "menu action_apply_filter_db", "esperar", "tela");
        var roteiro = Programados(amb);
        Assert.True(roteiro.Count >= 2 && roteiro.All(l => l.Contains("\"Roteiro Centro\"")), amb.Fim);

        await amb.Comandos("menu action_filtro_agenda", "tocar reset_filter_button",
            "tocar inputFiltrarPorData/0", $"digitar android:custom/0 {DateTime.Today.AddDays(1):yyyy-MM-dd}", "botao OK",
            "tocar inputFiltrarAteData/0", $"digitar android:custom/0 {DateTime.Today.AddDays(3):yyyy-MM-dd}", "botao OK",
            "menu action_apply_filter_db", "esperar", "tela");
        var periodo = Programados(amb);
        Assert.Single(periodo, l => Regex.IsMatch(l, "\"às 09:00\".*\"Mercado Central\""));
        Assert.Single(periodo, l => Regex.IsMatch(l, "\"às 14:30\".*\"Empório da Serra\""));
        await amb.Comandos($"tocarnoitem listview_agenda_programados {amb.Posicao("\"às 09:00\"")} itemProgramadoAgenda_cardView", "esperar", "tela");
        await amb.NaTela("DetalheAgenda");
        Assert.Contains("\"Visita mensal ao Mercado Central\"", amb.UltimaTela);
        await amb.Comandos("voltar", "esperar", "tela");
        await amb.NaTela("ListagemAgenda");

        await amb.Comandos("menu action_filtro_agenda", "tocar \"Último mês\"", "menu action_apply_filter_db", "esperar", "tela");
        Assert.True(await amb.EsperarAte(() => amb.UltimaTela.Contains("\"Nenhum evento programado\"")), amb.Fim);

        await amb.Comandos("tocar button_inadimplencia", "esperar", "tela");
        Assert.Matches("#0 [^\\n]*\"Atacado Norte\"[^\\n]*\"Atrasado", amb.UltimaTela);

        await amb.Comandos("item tablayout_agenda_listagens 1", "esperar", "tela");
        Assert.Contains("*1 \"Realizados\"", amb.UltimaTela);
        Assert.Contains("viewSwitcherRealizadosEstadoVazio", amb.UltimaTela);
        amb.SemQuebra();
    }

    // A new event for a customer, with date, time and details (the form has no required field: saved with
    // the defaults too), in agenda_evento and the list; Sincronizar sends it (POST) and the phone gets the server's id.
    [Fact(Timeout = Limite)]
    public async Task Novo_evento_fica_no_aparelho_na_lista_e_sobe_com_o_id_do_servidor()
    {
        using var amb = await NaAgenda(_fix.Aparelho("vendedor"));
        var detalhes = "Novo evento " + Guid.NewGuid().ToString("N")[..6];
        var quando = DateTime.Today.AddDays(2).AddHours(16).AddMinutes(45);

        await amb.Comandos("tocar fabNovaTarefa", "esperar", "tela");
        await amb.NaTela("EdicaoEvento");
        await EscolherCliente(amb, "Empório da Serra");
        await amb.Comandos(PreencherEvento(amb, quando, detalhes));
        await amb.Comandos("menu salvar", "esperar", "tela");

        await amb.NaTela("ListagemAgenda");
        Assert.Matches("#\\d+ [^\\n]*\"às 16:45\"[^\\n]*\"Empório da Serra\"", amb.UltimaTela);
        var salvo = Assert.Single(amb.NoAparelho<Evento>("select * from agenda_evento where descricao = ?", detalhes));
        Assert.Equal(101, salvo.ClienteId);
        Assert.StartsWith(quando.ToString("yyyy-MM-ddTHH:mm"), salvo.DataEvento);

        await Sincronizar(amb);
        Assert.True(await amb.EsperarAte(() => NoServidor(amb, "agenda/eventos/", "descricao", detalhes) != null
            && amb.NoAparelho<Evento>("select * from agenda_evento where descricao = ?", detalhes).Single().Id >= 1000), amb.Fim);
        var noServidor = NoServidor(amb, "agenda/eventos/", "descricao", detalhes)!.Value;
        Assert.Equal(amb.NoAparelho<Evento>("select * from agenda_evento where descricao = ?", detalhes).Single().Id,
            noServidor.GetProperty("id").GetInt32());
        Assert.Equal(101, noServidor.GetProperty("cliente_id").GetInt32());
        amb.SemQuebra();
    }

    // The detail's edit button changes the time and details of the seed's event 181 (shown on the detail);
    // the list's popup deletes event 180; Sincronizar sends both (PUT).
    [Fact(Timeout = Limite)]
    public async Task Detalhe_edita_e_a_lista_exclui_e_as_mudancas_sobem()
    {
        using var amb = await NaAgendaPropria();
        await amb.Comandos($"tocarnoitem listview_agenda_programados {amb.Posicao("\"às 14:30\"")} itemProgramadoAgenda_cardView", "esperar", "tela");
        await amb.NaTela("DetalheAgenda");
        Assert.Contains("\"Apresentar nova linha de cafés\"", amb.UltimaTela);

        await amb.Comandos("tocar botao_fab", "esperar", "tela");
        await amb.NaTela("EdicaoEvento");
        Assert.Contains("\"Editar evento\"", amb.UltimaTela);
        await amb.Comandos("digitar detalhes/0 Levar catálogo novo", "tocar hora/0", "digitar android:custom/0 10:15", "botao OK",
            "menu salvar", "esperar", "tela");
        await amb.NaTela("DetalheAgenda");
        Assert.Contains("às 10:15\"", amb.UltimaTela);
        Assert.Contains("\"Levar catálogo novo\"", amb.UltimaTela);

        await amb.Comandos("voltar", "esperar", "tela");
        await amb.NaTela("ListagemAgenda");
        await amb.Comandos($"tocarnoitem listview_agenda_programados {amb.Posicao("\"às 09:00\"")} itemProgramadoAgenda_iconPopupMenu",
            "menu Excluir", "esperar", "tela");
        Assert.DoesNotContain("\"às 09:00\"", amb.UltimaTela);
        var eventos = amb.NoAparelho<Evento>("select * from agenda_evento where id in (180, 181) order by id");
        Assert.True(eventos[0].Excluido);
        Assert.Equal(("Levar catálogo novo", "10:15"), (eventos[1].Descricao, eventos[1].DataEvento.Substring(11, 5)));

        await Sincronizar(amb);
        Assert.True(await amb.EsperarAte(() => NoServidor(amb, "agenda/eventos/", "id", "181")?.GetProperty("descricao").GetString() == "Levar catálogo novo"
            && NoServidor(amb, "agenda/eventos/", "id", "180")?.GetProperty("excluido").GetBoolean() == true), amb.Fim);
        Assert.StartsWith(eventos[1].DataEvento[..16], NoServidor(amb, "agenda/eventos/", "id", "181")!.Value.GetProperty("data_evento").GetString());
        amb.SemQuebra();
    }

    // The customer's "Registrar Atendimento" saves a visit (its Atendimentos tab); the detail's "Apenas
    // marcar como realizado" opens the result screen: a result and a note, the event done, shown in the list's
    // Realizados tab; Sincronizar sends the visits (POST) and the event (PUT).
    [Fact(Timeout = Limite)]
    public async Task Atendimento_e_resultado_ficam_no_cliente_e_nos_realizados_e_sobem()
    {
        using var amb = await NaAgendaPropria();
        await amb.Comandos($"tocarnoitem listview_agenda_programados {amb.Posicao("\"às 15:00\"")} itemProgramadoAgenda_cardView", "esperar", "tela");
        await amb.NaTela("DetalheAgenda");
        await amb.Comandos("tocar botao_secundario", "esperar", "tela");
        await amb.NaTela("EdicaoResultadoAtendimento");
        Assert.Contains("\"Deseja marcar esse evento como realizado?\"", amb.UltimaTela);
        await amb.Comandos("tocar resultado", "tela");
        await amb.Comandos($"item resultado {amb.Posicao("\"Cliente sem estoque para comprar\"")}", "digitar detalhes Voltar na sexta",
            "menu itemSalvar", "esperar", "tela");
        await amb.NaTela("DetalheAgenda");
        Assert.Contains("\"Cliente sem estoque para comprar\"", amb.UltimaTela);

        var realizado = Assert.Single(amb.NoAparelho<Atendimento>("select * from clientes_atendimento where evento_id = 182"));
        Assert.Equal((102, 195, "Voltar na sexta"), (realizado.ClienteId, realizado.ResultadoId.Value, realizado.Descricao));
        Assert.True(amb.NoAparelho<Evento>("select * from agenda_evento where id = 182").Single().Realizado);

        await amb.Comandos("voltar", "esperar", "item tablayout_agenda_listagens 1", "esperar", "tela");
        Assert.Matches("recyclerViewListaAgenda RecyclerView\\n\\s+#0 [^\\n]*\"Quitanda do João\"[^\\n]*\"Cliente sem estoque para comprar\"", amb.UltimaTela);

        // A visit of the customer's own: Clientes > Mercado Central > Registrar Atendimento > Salvar; its Atendimentos tab
        // lists that visit alone, not the Quitanda's.
        await amb.DoMenu("Clientes");
        await amb.Comandos($"item listView {amb.Posicao("\"Mercado Central\"")}", "esperar", "tocar registrarAtendimentoView", "esperar", "tela");
        await amb.NaTela("EdicaoAtendimento");
        await amb.Comandos("digitar detalhes/0 Conferiu o estoque", "menu menu_salvar", "esperar", "tela");
        await amb.NaTela("DetalheCliente");
        Assert.Contains("*2 \"Atendimentos\"", amb.UltimaTela);
        Assert.Matches("recyclerViewListaAgenda RecyclerView\\n\\s+#0 [^\\n]*\"Conferiu o estoque\"\\n(?!\\s+#1 )", amb.UltimaTela);
        var visita = Assert.Single(amb.NoAparelho<Atendimento>("select * from clientes_atendimento where cliente_id = 100"));
        Assert.Equal("Conferiu o estoque", visita.Descricao);

        await amb.Comandos("voltar", "esperar");
        await Sincronizar(amb);
        Assert.True(await amb.EsperarAte(() => NoServidor(amb, "clientes/atendimentos/", "descricao", "Voltar na sexta") is { } r
            && r.GetProperty("resultado_id").GetInt32() == 195 && r.GetProperty("evento_id").GetInt32() == 182
            && NoServidor(amb, "clientes/atendimentos/", "descricao", "Conferiu o estoque") != null
            && NoServidor(amb, "agenda/eventos/", "id", "182")?.GetProperty("realizado").GetBoolean() == true), amb.Fim);
        Assert.All(amb.NoAparelho<Atendimento>("select * from clientes_atendimento"), a => Assert.True(a.Id >= 1000));
        amb.SemQuebra();
    }

    // With the phone at a place (--local), the event detail's "Fazer check-in" saves the check-in with
    // that place and starts the visit, then shows the customer; Sincronizar sends both with the server's ids.
    [Fact(Timeout = Limite)]
    public async Task Check_in_do_evento_guarda_o_local_do_aparelho_e_sobe()
    {
        using var amb = await NaAgenda(_fix.Aparelho("vendedor", opcoes: "--local -27.5954,-48.548"));
        await amb.Comandos($"tocarnoitem listview_agenda_programados {amb.Posicao("\"às 14:30\"")} itemProgramadoAgenda_cardView", "esperar", "tela");
        await amb.NaTela("DetalheAgenda");
        await amb.Comandos("tocar botao_primario", "tela");
        Assert.Contains("\"Deseja fazer check-in?\"", amb.UltimaTela);
        await amb.Comandos("botao positivo", "esperar 3", "tela");
        await amb.NaTela("DetalheCliente");
        Assert.Contains("\"Fazer\\ncheck-out\"", amb.UltimaTela);

        var checkIn = Assert.Single(amb.NoAparelho<CheckIn>());
        Assert.Equal((1, -27.5954, -48.548), (checkIn.Tipo, checkIn.Latitude, checkIn.Longitude));
        var atendimento = Assert.Single(amb.NoAparelho<Atendimento>("select * from clientes_atendimento where id = ?", checkIn.AtendimentoId));
        Assert.Equal((101, 181), (atendimento.ClienteId, atendimento.EventoId.Value));

        await amb.Comandos("voltar", "esperar", "voltar", "esperar", "tela");
        await amb.NaTela("ListagemAgenda");
        await Sincronizar(amb);
        Assert.True(await amb.EsperarAte(() => amb.NoAparelho<CheckIn>().Single().AtendimentoId >= 1000
            && NoServidor(amb, "clientes/checkins-checkouts/", "atendimento_id", amb.NoAparelho<CheckIn>().Single().AtendimentoId.ToString()) != null), amb.Fim);
        var subiu = NoServidor(amb, "clientes/checkins-checkouts/", "atendimento_id", amb.NoAparelho<CheckIn>().Single().AtendimentoId.ToString())!.Value;
        Assert.Equal(-27.5954, subiu.GetProperty("latitude").GetDouble());
        Assert.Equal(181, NoServidor(amb, "clientes/atendimentos/", "id", subiu.GetProperty("atendimento_id").ToString())!.Value.GetProperty("evento_id").GetInt32());
        amb.SemQuebra();
    }

    // The reminder comes an hour before the event (NotificacoesDaAgenda), set when the event is saved and only
    // while that is more than an hour away; an event 62 minutes ahead is due within two. After a reboot the boot
    // receiver sets it again, AlarmReceiver shows the notification, and a tap opens what its PendingIntent names
    // (LaunchScreen, which goes on to the order list).
    [Fact(Timeout = 260_000)]
    public async Task Lembrete_do_evento_notifica_depois_de_reiniciar_e_o_toque_abre_o_app()
    {
        if (DateTime.Now.Second > 30) await Task.Delay((61 - DateTime.Now.Second) * 1000);
        using var amb = await NaAgenda(_fix.Aparelho("vendedor", TimeSpan.FromSeconds(250)));
        var quando = DateTime.Now.AddMinutes(62);
        quando = quando.Date.AddHours(quando.Hour).AddMinutes(quando.Minute);

        await amb.Comandos("tocar fabNovaTarefa", "esperar", "tela");
        await EscolherCliente(amb, "Atacado Norte");
        await amb.Comandos(PreencherEvento(amb, quando, "Lembrete"));
        await amb.Comandos("menu salvar", "esperar", "tela");
        await amb.NaTela("ListagemAgenda");
        await amb.Sair();

        var reinicio = amb.Saida.Length;   // the notification must come from the alarm the boot receiver sets again
        amb.IniciarAparelho("--reiniciado");
        var aviso = $"Visitar Atacado Norte às {quando:HH:mm}";
        Assert.True(await amb.EsperarAte(() => amb.Saida[reinicio..].Contains("» Notificação: Peltaro — Atividades pendentes [" + aviso)), amb.Fim);
        await amb.Comandos("notificacao 0", "esperar", "tela");
        await amb.NaTela("ListagemPedidos2");
        amb.SemQuebra();
    }
}
