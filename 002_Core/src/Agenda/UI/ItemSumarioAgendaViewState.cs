/*
 * Snapshot of an agenda entry's summary fields, used by the scheduled and completed entry states
 * and copied into ItemSumarioAgendaViewModel. Every field except Id and EhHeader is fixed at
 * construction; those two can change afterward, and both take part in content equality. Derived
 * text and flags are computed on each read.
 */
using Core.Infraestrutura;
using System;

namespace Core.Agenda.UI
{
    public class ItemSumarioAgendaViewState
    {
        /// <summary>
        /// String parameters default to empty rather than null, and Horario defaults to DateTime's
        /// default value.
        /// </summary>
        public ItemSumarioAgendaViewState(int id, DateTime horario = default, TiposDeEventoEnum tipo = TiposDeEventoEnum.Outros, int? idDoCliente = null, string nomeDoCliente = "", string nomeDoRoteiro = "", int idDoResponsavel = 0, string nomeDoResponsavel = "", string telefone = "", string endereco = "")
        {
            this.Id = id;
            this.Tipo = tipo;
            this.IdDoCliente = idDoCliente;
            this.NomeDoCliente = nomeDoCliente;
            this.NomeDoRoteiro = nomeDoRoteiro;
            this.IdDoResponsavel = idDoResponsavel;
            this.Horario = horario;
            this.NomeDoResponsavel = nomeDoResponsavel;
            this.Telefone = telefone;
            this.Endereco = endereco;
       }

        public int Id { get; set; }
        public int? IdDoCliente { get; }
        public TiposDeEventoEnum Tipo { get; }
        public string NomeDoCliente { get; }
        public string NomeDoRoteiro { get; }
        public int IdDoResponsavel { get; }
        public DateTime Horario { get; }
        public string NomeDoResponsavel { get; }
        public string Telefone { get; }
        public string Endereco { get; }
        /// <summary>
        /// EhHeader has no constructor parameter and starts false; callers set it after
        /// construction.
        /// </summary>
        public bool EhHeader { get; set; }
        /// <summary>
        /// Id 0 marks a route event; the placeholder also has Id 0, so it reports true here.
        /// </summary>
        public bool EhEventoRoteiro => this.Id == 0;
        /// <summary>
        /// Trim removes the space the format leaves when the responsible name is empty, leaving
        /// only the hour text.
        /// </summary>
        public string HorarioEResponsavel => String.Format("{0} {1}", ItemSumarioAgendaViewModel.ConverterDataParaHoraPorExtenso(this.Horario), this.NomeDoResponsavel).Trim();

        /// <summary>
        /// The id is also cast to the event type, so each sample item gets its type from its id;
        /// the cast succeeds even for ids outside the enum's defined values.
        /// </summary>
        public static ItemSumarioAgendaViewState CreateLoremIpsum(int id) => new ItemSumarioAgendaViewState(id, DateTime.Now, (TiposDeEventoEnum)id, 1, "Comercial Exemplo Ltda", "Rota Zona Sul", 1, "Carlos Pereira", "9 5555-0100", "Rua Exemplo, 100");
        public static ItemSumarioAgendaViewState CreatePlaceholder() => new ItemSumarioAgendaViewState(0, nomeDoCliente: String.Empty, nomeDoRoteiro: String.Empty, nomeDoResponsavel: String.Empty, telefone: String.Empty, endereco: String.Empty);

        /// <summary>
        /// Entity identity rests on the Id alone, while content equality below also compares every
        /// displayed field plus EhHeader.
        /// </summary>
        public static Boolean SaoEntidadesEquivalentes(ItemSumarioAgendaViewState item, ItemSumarioAgendaViewState outroItem)
            => item.Id == outroItem.Id;

        public static Boolean SaoConteudosEquivalentes(ItemSumarioAgendaViewState item, ItemSumarioAgendaViewState outroItem)
            => item.Id == outroItem.Id &&
            item.IdDoCliente == outroItem.IdDoCliente &&
            item.Tipo == outroItem.Tipo &&
            item.NomeDoCliente == outroItem.NomeDoCliente &&
            item.NomeDoRoteiro == outroItem.NomeDoRoteiro &&
            item.Horario == outroItem.Horario &&
            item.NomeDoResponsavel == outroItem.NomeDoResponsavel &&
            item.Telefone == outroItem.Telefone &&
            item.Endereco == outroItem.Endereco &&
            item.EhHeader == outroItem.EhHeader;
    }
}
