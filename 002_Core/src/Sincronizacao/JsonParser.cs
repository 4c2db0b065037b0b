/*
 * Reads the whole stream, deserializes a JSON array into a List<T>, and exposes each element as
 * IModel.
 */
namespace Core.Sincronizacao
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Core.Infraestrutura;
    using Newtonsoft.Json;

    public static class JsonParser
    {
        public static IEnumerable<IModel> Parse<T>(Stream stream)
        {
            using (var streamReader = new StreamReader(stream))
            {
                // Cast is lazy: a T that is not IModel fails only on enumeration, and a JSON null
                // body throws here.
                return JsonConvert.DeserializeObject<List<T>>(streamReader.ReadToEnd()).Cast<IModel>();
            }
        }
    }
}
