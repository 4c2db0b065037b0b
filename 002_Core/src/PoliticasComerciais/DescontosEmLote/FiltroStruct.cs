/*
 * IFiltroStruct implementation holding a product id list, which stays null until assigned.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
  public class FiltroStruct: IFiltroStruct
  {
    public FiltroStruct()
    {
    }
    public IList<int> Produtos {get;set;}
  }
}
