/*
 * ICMS-ST setup for one NCM and destination state, optionally tied to a tax exception. TipoST is
 * text that can be compared with the TipoSt constants MVA and PMC, which line up with the ValorMVA
 * and ValorPMC fields; the rates and the base reduction are nullable and may be absent.
 */
namespace Core.Impostos.ConfiguracoesICMSST
{
    public interface IConfiguracaoICMSST
    {
        int ID { get; set; }
        int NCMID { get; set; }
        string EstadoDestino { get; set; }
        string TipoST { get; set; }
        decimal? ValorMVA { get; set; }
        decimal? ValorPMC { get; set; }
        decimal? ICMSDestino { get; set; }
        decimal? ICMSCredito { get; set; }
        bool Excluido { get; set; }
        int EmpresaID { get; set; }
        int RepresentadaID { get; set; }
        int? ExcecaoFiscalID { get; set; }
        string PrecoConsideradoNoCalculo { get; set; }
        decimal? ReducaoDeBase { get; set; }
    }
}
