/*
 * Maps the one-letter person-type codes to readable names. Any other input, including null,
 * returns the unknown label.
 */
namespace Core.PoliticasComerciais
{
    public static class TipoDePessoa
    {
        public const string PessoaFisica = "F";
        public const string PessoaJuridica = "J";

        public static string ObterNome(string tipoDePessoa)
        {
            switch(tipoDePessoa)
            {
                case PessoaFisica: return "Pessoa física";
                case PessoaJuridica: return "Pessoa jurídica";
                default: return "Pessoa Desconhecida";
            }
        }
    }
}
