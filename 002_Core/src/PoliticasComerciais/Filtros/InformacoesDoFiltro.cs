/*
 * Describes one filter type for ParseFiltro: its JSON name, the factory's reflected Make method,
 * and flags that choose how array and scalar parameters are converted.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class InformacoesDoFiltro
    {
        public InformacoesDoFiltro(string nome, System.Type factory)
        {
            Nome = nome;
            // GetMethod returns null when the factory has no public Make and throws if Make is
            // overloaded.
            MetodoMake = factory.GetMethod("Make");
        }

        public System.Reflection.MethodInfo MetodoMake { get; }
        public string Nome { get; }
        public bool EhListaDeIds { get; set; }
        public bool EhDecimal{ get; set; }
    }
}
