/*
 * Footer actions with explicit indexes zero to two, so an int cast maps straight back.
 */
namespace App.Droid.Clientes.NotasFiscais.Models
{
    public enum EIndiceAcaoNotaFiscalFooterEnum
    {
        VoltarAoTopo = 0,
        VerMais = 1,
        TentarNovamente = 2
    }
}
