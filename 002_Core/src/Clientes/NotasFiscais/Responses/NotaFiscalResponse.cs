/*
 * One page of the invoices reply; a null proxima_pagina marks the last page and stops further
 * loading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Core.Clientes.NotasFiscais.Responses
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NotaFiscalResponse
    {
        [JsonProperty("notas_fiscais")]
        public List<NotaFiscalItemResponse> NotasFiscais { get; set; }
        
        [JsonProperty("proxima_pagina")]
        public int? ProximaPagina { get; set; }
    }
}
