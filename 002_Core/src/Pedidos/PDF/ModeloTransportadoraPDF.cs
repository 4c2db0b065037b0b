/*
 * Copies a carrier's name, additional information and phone numbers into a read-only record that
 * Newtonsoft.Json serializes under snake_case keys for the order PDF.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Transportadoras;
using Newtonsoft.Json;

namespace Core.Pedidos.PDF
{
    public record ModeloTransportadoraPDF
    {
        [JsonProperty("telefones")]
        public List<string> Telefones { get; }

        [JsonProperty("informacoes_adicionais")]
        public string InformacoesAdicionais { get; }

        [JsonProperty("nome")]
        public string Nome { get; }

        public ModeloTransportadoraPDF(Transportadora transportadora)
        {
            Nome = transportadora.Nome;
            InformacoesAdicionais = transportadora.InformacoesAdicionais;
            // Keeps only each phone's number, in source order.
            Telefones = transportadora.Telefones.Select(t => t.Numero).ToList();
        }
    }
}
