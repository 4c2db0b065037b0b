/*
 * Numbers the client data tab's actions with explicit integers from zero to seven, so an int index
 * casts straight back to its action.
 */
namespace App.Droid.Clientes.AbaDados.Models
{
    public enum IndiceAcaoAbaDados
    {
        ClienteBloqueado=0,
        ListagemTitulos=1,
        ConsultaLimitesCredito=2,
        CriarAcessoEcommerce=3,
        EnviarEmail=4,
        DiscarTelefone=5,
        Mapa=6,
        ConsultaNotasFiscais=7
    }
}
