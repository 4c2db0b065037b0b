/*
 * Read-only account data: plan, client flag and due date.
 */
using System;

namespace Core.Empresas
{
    public interface IConta
    {
        int ID { get; }
        string Plano { get; }
        bool IsCliente { get; }
        DateTime DataVencimento { get; }
    }
}
