using Newtonsoft.Json;

namespace Core.Novidades
{
    /// <summary>
    /// Reply of the news endpoint: the page that lists the news and how many of them were
    /// published after the date the user last read them.
    /// </summary>
    public class NovidadesResponse
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("total_nao_lido")]
        public int TotalNaoLido { get; set; }
    }
}
