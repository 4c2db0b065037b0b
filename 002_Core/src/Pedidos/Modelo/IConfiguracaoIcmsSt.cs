/*
 * Exposes the ICMS ST settings tied to an NCM. It also computes the ST rate from the table price,
 * net price, IPI value and unit freight.
 */
namespace Core.Pedidos.Modelo
{
    public interface IConfiguracaoIcmsSt
    {
        int Id { get; }
        int NcmId { get; }
        decimal _valorMva { get; }
        string _precoConsideradoNoCalculo { get; }
        decimal _reducaoDeBase { get; }
        string _tipoSt { get; }
        decimal _icmsDestino { get; }
        decimal _icmsCredito { get; }
        decimal _valorPmc { get; }
        decimal CalcularAliquotaST(decimal precoTabela, decimal precoLiquido, decimal valorIpi, decimal valorFreteUnitario);
    }
}
