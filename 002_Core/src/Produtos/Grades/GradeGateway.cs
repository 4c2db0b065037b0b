/*
 * Reads a representada's grades from the local SQLite database, leaving out rows marked as
 * deleted.
 */
using Core.Infraestrutura.Database;
using System.Collections.Generic;
using System.Linq;

namespace Core.Produtos.Grades
{
	public class GradeGateway : IGradeGateway
    {
        public List<Grade> ObterGrades(int representadaId)
        {
            return MobileBD.bd.database.Table<Grade>().Where(g => g.RepresentadaID == representadaId && g.Excluido == false).ToList();
        }
    }
}
