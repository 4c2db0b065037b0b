/*
 * Reads the whole stream as one JSON object of type T and wraps it in a single-item list, matching
 * ParserDelegate.
 */
namespace Core.Sincronizacao
{
    using System.Collections.Generic;
    using System.IO;
    using Core.Infraestrutura;
    using Newtonsoft.Json;

    public static class JsonParserItemUnico
    {
        public static IEnumerable<IModel> Parse<T>(Stream stream)
        {
            using (var streamReader = new StreamReader(stream))
            {
                // The cast is immediate, so a T that does not implement IModel throws here.
                var entidade = (IModel)JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd());
                return new List<IModel>() { entidade };
            }
        }
    }
}
