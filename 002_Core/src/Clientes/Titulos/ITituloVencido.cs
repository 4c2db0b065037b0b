/*
 * A receivable title with a due date, a nullable payment date and an amount. ID is read-only while
 * the rest can be set; Valor is a double, unlike the decimal used by money fields elsewhere.
 */
using System;

namespace Core.Clientes.Titulos
{
    public interface ITituloVencido
    {
        int ID { get; }
        int ClienteID { get; set; }
        int EmpresaID { get; set; }
        DateTime DataVencimento { get; set; }
        DateTime? DataPagamento { get; set; }
        string NumeroDocumento { get; set; }
        string Observacao { get; set; }
        double Valor { get; set; }
        bool Excluido { get; set; }
    }
}
