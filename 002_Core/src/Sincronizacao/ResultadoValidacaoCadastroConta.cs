/*
 * Sync result that adds Erros, a map from string keys to string values.
 */
using Core.Infraestrutura;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Core.Sincronizacao
{
    public class ResultadoValidacaoCadastroConta: ResultadoSincronizacao
    {
        public Dictionary<string, string> Erros { get; set; }
    }
}
