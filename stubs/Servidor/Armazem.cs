// Replacement for the app's backend API (a stand-in, not the product's server): the data it keeps,
// in one JSON file of its own, seeded from Dados/semente.json on the first start.
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor;

public class Armazem
{
    public const string FormatoData = "yyyy-MM-ddTHH:mm:ss";
    static readonly JsonSerializerSettings Leitura = new() { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };

    readonly string _arquivo;
    public readonly object Trava = new();
    public JObject Dados { get; private set; }
    public string PastaArquivos { get; }

    /// <param name="https">the server's https address, which takes the place of "$https" in the seed; without it the seed's images are left out</param>
    public Armazem(string arquivo, string semente, string https)
    {
        _arquivo = arquivo;
        PastaArquivos = arquivo + ".arquivos";
        Directory.CreateDirectory(PastaArquivos);
        if (File.Exists(arquivo))
            Dados = (JObject)Ler(File.ReadAllText(arquivo));
        else
        {
            Dados = Semear((JObject)Ler(File.ReadAllText(semente)), https);
            Salvar();
        }
    }

    public static JToken Ler(string json) => JsonConvert.DeserializeObject<JToken>(json, Leitura);

    public static string Agora() => DateTime.Now.ToString(FormatoData, CultureInfo.InvariantCulture);

    /// <summary>
    /// Resolves "$hoje+N [HH:mm]" values, turns each product's "imagens" (addresses starting with "$https") into the
    /// image rows (url_imagem_produtos/, imagem_produtos/), stamps every row and sets the id sequence past the seeded ids.
    /// </summary>
    static JObject Semear(JObject semente, string https)
    {
        var token = new Regex(@"^\$hoje([+-]\d+)?(?: (\d{2}):(\d{2}))?$");
        foreach (var valor in semente.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
        {
            var m = token.Match((string)valor);
            if (!m.Success) continue;
            var data = DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0);
            if (m.Groups[2].Success) data = data.AddHours(int.Parse(m.Groups[2].Value)).AddMinutes(int.Parse(m.Groups[3].Value));
            valor.Value = data.ToString(FormatoData, CultureInfo.InvariantCulture);
        }
        semente.Remove("_comentario");
        var maiorId = semente.Descendants().OfType<JProperty>().Where(p => p.Name == "id" && p.Value.Type == JTokenType.Integer)
                             .Select(p => (int)p.Value).DefaultIfEmpty(0).Max();
        foreach (var empresa in semente["empresas"].Children<JObject>())
            foreach (var produto in Tabela(empresa, "produtos/").Children<JObject>().Where(p => p["imagens"] != null).ToList())
            {
                var imagens = (JArray)produto["imagens"];
                produto.Remove("imagens");
                if (https == null) continue;
                var ordem = 0;
                foreach (var endereco in imagens.Values<string>())
                {
                    var arquivoId = ++maiorId;
                    Tabela(empresa, "url_imagem_produtos/").Add(new JObject
                        { ["id"] = arquivoId, ["imagem_url"] = endereco.Replace("$https", https), ["hash"] = "", ["empresa_id"] = empresa["id"] });
                    Tabela(empresa, "imagem_produtos/").Add(new JObject
                    {
                        ["id"] = ++maiorId, ["produto_id"] = produto["id"], ["arquivo_id"] = arquivoId, ["ordem"] = ordem++, ["excluido"] = false,
                        ["representada_id"] = produto["representada_id"], ["empresa_id"] = empresa["id"],
                    });
                }
                produto["qtde_imagens"] = ordem;
            }
        var agora = Agora();
        foreach (var empresa in semente["empresas"].Children<JObject>())
            foreach (var tabela in ((JObject)empresa["tabelas"]).Properties())
                foreach (JObject linha in tabela.Value)
                    linha["ultima_alteracao"] = agora;
        semente["proximo_id"] = Math.Max(1000, maiorId + 1);
        return semente;
    }

    public void Salvar()
    {
        var temporario = _arquivo + ".tmp";
        File.WriteAllText(temporario, Dados.ToString(Formatting.Indented));
        File.Move(temporario, _arquivo, true);
    }

    public int NovoId()
    {
        var id = (int)Dados["proximo_id"];
        Dados["proximo_id"] = id + 1;
        return id;
    }

    public IEnumerable<JObject> Usuarios => Dados["usuarios"].Children<JObject>();
    public IEnumerable<JObject> Empresas => Dados["empresas"].Children<JObject>();
    public JObject Empresa(int id) => Empresas.FirstOrDefault(e => (int)e["id"] == id);

    /// <summary>The company's rows of one sync list (created empty on first use).</summary>
    public static JArray Tabela(JObject empresa, string caminho)
    {
        var tabelas = (JObject)empresa["tabelas"];
        if (tabelas[caminho] is not JArray linhas)
            tabelas[caminho] = linhas = new JArray();
        return linhas;
    }

    public static JObject Linha(JObject empresa, string caminho, int id) =>
        Tabela(empresa, caminho).Children<JObject>().FirstOrDefault(l => (int?)l["id"] == id);

    public static JArray Lista(JObject dono, string chave)
    {
        if (dono[chave] is not JArray lista)
            dono[chave] = lista = new JArray();
        return lista;
    }
}
