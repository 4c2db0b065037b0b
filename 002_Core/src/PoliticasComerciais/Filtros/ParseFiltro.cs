/*
 * Turns a JSON filter description into a tree of Filtro objects. Each node has a "tipo" name,
 * looked up in a registry of InformacoesDoFiltro, and a "parametros" object. Each property is
 * converted by its JSON type and by the registry flags, and nested objects are parsed recursively.
 * The converted values, plus the represented-company id, are matched by name to the parameters of
 * the factory's static Make, which is then invoked through reflection. An unknown "tipo" yields a
 * FiltroFalso instead of an error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public static class ParseFiltro
    {
        /// <summary>
        /// The list is built anew on every access, reflecting each factory's Make each time. Names
        /// must equal the JSON "tipo" exactly. EhListaDeIds decides whether arrays become int or
        /// string sets, and EhDecimal whether scalars become decimals.
        /// </summary>
        private static IEnumerable<InformacoesDoFiltro> Filtros => new List<InformacoesDoFiltro>
        {
            new InformacoesDoFiltro("EFiltro", typeof(EFiltroFactory)),
            new InformacoesDoFiltro("OuFiltro", typeof(OuFiltroFactory)),
            new InformacoesDoFiltro("Categoria", typeof(CategoriaFactory)){EhListaDeIds = true},
            new InformacoesDoFiltro("Cliente", typeof(ClienteFactory)){EhListaDeIds = true},
            new InformacoesDoFiltro("CondicaoDePagamento", typeof(CondicaoDePagamentoFactory)){EhListaDeIds = true},
            new InformacoesDoFiltro("EstadoDoCliente", typeof(EstadoDoClienteFactory)),
            new InformacoesDoFiltro("Plataforma", typeof(PlataformaFactory)),
            new InformacoesDoFiltro("Produto", typeof(ProdutoFactory)){EhListaDeIds = true},
            new InformacoesDoFiltro("QuantidadeDoProduto", typeof(QuantidadeDoProdutoFactory)){EhDecimal = true},
            new InformacoesDoFiltro("QuantidadeDoItem", typeof(QuantidadeDoProdutoFactory)){EhDecimal = true},
            new InformacoesDoFiltro("QuantidadeDoPedido", typeof(QuantidadeDoPedidoFactory)){EhDecimal = true},
            new InformacoesDoFiltro("TabelaDePreco", typeof(TabelaDePrecoFactory)){EhListaDeIds = true},
            new InformacoesDoFiltro("ValorDoPedido", typeof(ValorDoPedidoFactory)){EhDecimal = true},
            new InformacoesDoFiltro("SegmentoDeCliente", typeof(SegmentoDeClienteFactory)){EhListaDeIds = true},
            new InformacoesDoFiltro("Regiao", typeof(RegiaoFactory)),
            new InformacoesDoFiltro("TipoDePessoaDoCliente", typeof(TipoDePessoaDoClienteFactory)),
            new InformacoesDoFiltro("Usuario", typeof(UsuarioFactory)) { EhListaDeIds = true },
            new InformacoesDoFiltro("ValorTotalEmProdutos", typeof(ValorTotalEmProdutosFactory)){EhDecimal = true},
            new InformacoesDoFiltro("QuantidadeDeProdutosDiferentes", typeof(QuantidadeDeProdutosDiferentesFactory)){EhDecimal = true},
            new InformacoesDoFiltro("TagDeCliente", typeof(TagDeClientesFactory)){EhListaDeIds = true},
            new InformacoesDoFiltro("PesoBrutoDoPedido", typeof(PesoBrutoDoPedidoFactory)){EhDecimal = true},
            new InformacoesDoFiltro("ParticipacaoEmQuiloDaCategoria", typeof(ParticipacaoDaCategoriaNoPesoBrutoDoPedidoFactory)){EhListaDeIds = true, EhDecimal = true},
            new InformacoesDoFiltro("ParticipacaoEmQtdeDaCategoria", typeof(ParticipacaoDaCategoriaNaQuantidadeDoPedidoFactory)){EhListaDeIds = true, EhDecimal = true},
            new InformacoesDoFiltro("ParticipacaoEmValorDaCategoria", typeof(ParticipacaoDaCategoriaNoValorDoPedidoFactory)){EhListaDeIds = true, EhDecimal = true},
            new InformacoesDoFiltro("ValorTotalDaCategoria", typeof(ValorTotalDaCategoriaFactory)){EhListaDeIds = true, EhDecimal = true}
        };


        /// <summary>
        /// Entry point. JObject.Parse throws on malformed JSON, and every node in the tree receives
        /// the same representadaId.
        /// </summary>
        public static Filtro ParseJsonToFiltro(string json, int representadaId)
        {
            return ParseJsonToFiltro(JObject.Parse(json), representadaId);
        }

        private static Filtro ParseJsonToFiltro(JObject jObject, int representadaId)
        {
            // If the "tipo" key is absent, the indexer returns null and the ToString call throws.
            var filtro = ObterFiltro(jObject["tipo"].ToString());
            if (filtro == null)
            {
                return new FiltroFalso();
            }

            Dictionary<string, object> parametros = ObterDicionarioDeParametros(jObject, representadaId, filtro);
            return CriarClasseDeFiltroComParametros(filtro, parametros);
        }

        private static Dictionary<string, object> ObterDicionarioDeParametros(JObject jObject, int representadaId,
            InformacoesDoFiltro filtro)
        {
            Dictionary<string, object> parametros = new Dictionary<string, object>();
            // Iterating a JObject yields its JProperty children, which is why the cast below
            // holds. If the "parametros" key is absent, the foreach throws.
            foreach (var atributoMetodoConstrutor in jObject["parametros"])
            {
                JProperty propriedade = (JProperty) atributoMetodoConstrutor;
                object valorConvertido = ConverterValor(filtro, propriedade, representadaId);
                parametros[propriedade.Name] = valorConvertido;
            }

            // Set after the loop, so it overwrites any "representadaId" given in the JSON and is
            // always there for Make methods that declare that parameter.
            parametros["representadaId"] = representadaId;
            return parametros;
        }

        private static object ConverterValor(InformacoesDoFiltro filtro, JProperty propriedade, int representadaId)
        {
            // Example: {"tipo":"EFiltro","parametros":{"esquerda":{...},"direita":{...}}} sends
            // each inner object back through ParseJsonToFiltro, producing two Filtro arguments.
            switch (propriedade.Value.Type)
            {
                case JTokenType.Object:
                    return ParseJsonToFiltro((JObject) propriedade.Value, representadaId);

                // Arrays become HashSet<int> for id-list filters and HashSet<string> otherwise,
                // such as state abbreviations. Duplicate entries collapse, and a non-numeric
                // element in an id list makes the int cast throw.
                case JTokenType.Array:
                    return filtro.EhListaDeIds
                        ? CriarListaDeIdsDoTipoInteiro(propriedade)
                        : CriarListaDeIdsDoTipoString(propriedade);
            }

            // Every token that is not an object or an array is converted here.
            return CastParaOTipoDoCampoNoJson(filtro, propriedade.Value);
        }

        private static HashSet<string> CriarListaDeIdsDoTipoString(JProperty propriedade) => new HashSet<string>(propriedade.Value
            .Select(param => (string) param));

        private static HashSet<int> CriarListaDeIdsDoTipoInteiro(JProperty propriedade) => new HashSet<int>(propriedade.Value
            .Select(param => (int) param));


        private static object CastParaOTipoDoCampoNoJson(InformacoesDoFiltro filtro, JToken valor)
        {
            if (filtro.EhDecimal)
            {
                // For decimal filters, empty text gives a null decimal?; any other value goes
                // through Newtonsoft's decimal? conversion.
                return string.IsNullOrEmpty(valor.ToString()) ? default(decimal?) : (decimal?) valor;
            }

            // Non-decimal scalars keep integers as int? and strings as string; booleans, floats
            // and other token types become null.
            switch (valor.Type)
            {
                case JTokenType.Integer:
                    return (int?) valor;
                case JTokenType.String:
                    return (string) valor;
            }

            return null;
        }

        /// <summary>
        /// Uses an exact, case-sensitive name match and returns null when no entry has this name.
        /// </summary>
        private static InformacoesDoFiltro ObterFiltro(string nome) => Filtros.FirstOrDefault(filtro => filtro.Nome == nome);

        private static Filtro CriarClasseDeFiltroComParametros(InformacoesDoFiltro filtro,
            Dictionary<string, object> parametros)
        {
            var parametrosMetodoMake = GerarListaDeParametros(parametros, filtro.MetodoMake);
            // Invoking with a null target needs Make to be static. A value whose type does not fit
            // its Make parameter makes Invoke throw.
            return (Filtro) filtro.MetodoMake.Invoke(null, parametrosMetodoMake.ToArray());
        }

        private static List<object> GerarListaDeParametros(Dictionary<string, object> parametrosMetodoMake,
            MethodInfo metodoMakeInfo)
        {
            // Arguments follow Make's declared parameter order, not the JSON order, and are
            // matched by exact name. For example, Make(HashSet<int> ids, int representadaId)
            // receives parametros["ids"] and then parametros["representadaId"].
            var parametrosAceitos = metodoMakeInfo.GetParameters();
            var parametrosParaRetornar = new List<object>();
            foreach (var parametroAceito in parametrosAceitos)
            {
                if (parametrosMetodoMake.ContainsKey(parametroAceito.Name))
                {
                    parametrosParaRetornar.Add(parametrosMetodoMake[parametroAceito.Name]);
                }
                else
                {
                    // An unmatched parameter gets null. Invoke turns null into the zero value for
                    // non-nullable value types, and JSON keys that match no parameter are ignored.
                    parametrosParaRetornar.Add(null);
                }
            }

            return parametrosParaRetornar;
        }
    }
}
