/*
 * Value type handed to the screen for one invoice: raw values from the reply plus ready-made
 * strings for the amount, emission date and order number, filled by NotaFiscalMapper.
 */
using System;

namespace Core.Clientes.NotasFiscais
{
    public struct NotaFiscalModel
    {
        public int Id { get; set; }
        public int? PedidoId { get; set; }
        public string Numero { get; set; }
        public DateTime DataEmissao { get; set; }
        public decimal Valor { get; set; }
        public string LinkPdf { get; set; }
        public string LinkXml { get; set; }
        public string ValorFormatado { get; set; }
        public string DataEmissaoFormatada { get; set; }
        public string PedidoNumero { get; set; }
        public bool PedidoSincronizado { get; set; }
    }
}
