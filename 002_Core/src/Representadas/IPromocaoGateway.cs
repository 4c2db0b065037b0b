/*
 * Contract fetching a discount rule struct by its rule id.
 */
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.Representadas
{
    public interface IPromocaoGateway
    {
        RegraDeDescontoStruct ObterRegraDeDescontoPorId(int regraId);
    }
}
