/*
 * Contract returning the concrete Grade list that belongs to one representada.
 */
using System.Collections.Generic;
using Core.Representadas;

namespace Core.Produtos.Grades
{
    public interface IGradeGateway
    {
        List<Grade> ObterGrades(int representadaId);
    }
}
