/*
 * Immutable snapshot of one agenda item's detail, produced by the controllers and copied onto
 * DetalheAgendaViewModel through AtualizarViewState. The constructor defaults describe an empty
 * item, so CreatePlaceholder only needs an Id and a model.
 */
using System;
using Core.Clientes.Atendimentos;

namespace Core.Agenda.UI
{
    public sealed class DetalheAgendaViewState
    {
        /// <summary>
        /// Every optional parameter defaults to empty, zero or false, editavel included, so an item
        /// built from defaults shows nothing and cannot be edited.
        /// </summary>
        public DetalheAgendaViewState(
            int id,
            DetalheAgendaModelEnum model,
            DateTime horario = default,
            string detalhes = "",
            int? clienteId = default,
            string cliente = "",
            string cnpj = "",
            int idResponsavel = 0,
            string responsavel = "",
            TiposDeEventoEnum tipo = TiposDeEventoEnum.Outros,
            string roteiro = "",
            string telefone = "",
            string endereco = "",
            bool realizado = false,
            bool ehPessoaFisica = false,
            SituacaoDaVisita? situacaoDaVisita = default,
            ResultadoViewState resultado = default,
            bool excluido = false,
            bool editavel = false)
        {
            Id = id;
            Model = model;
            Horario = horario;
            Detalhes = detalhes;
            // A null client id becomes 0, which the view model treats as an item without a client.
            ClienteId = clienteId.GetValueOrDefault();
            Cliente = cliente;
            Cnpj = cnpj;
            IdResponsavel = idResponsavel;
            Responsavel = responsavel;
            Tipo = tipo;
            Roteiro = roteiro;
            Telefone = telefone;
            Endereco = endereco;
            Realizado = realizado;
            SituacaoDaVisita = situacaoDaVisita;
            // Never null: a missing result is replaced by its own placeholder, so the view model
            // can pass Resultado straight on.
            Resultado = resultado ?? ResultadoViewState.CreatePlaceholder();
            EhPessoaFisica = ehPessoaFisica;
            Excluido = excluido;
            Editavel = editavel;
        }

        public int Id { get; }
        public DetalheAgendaModelEnum Model { get; }
        public DateTime Horario { get; }
        public string Detalhes { get; }
        public int ClienteId { get; }
        public string Cliente { get; }
        public string Cnpj { get; }
        public int IdResponsavel { get; }
        public string Responsavel { get; }
        public TiposDeEventoEnum Tipo { get; }
        public string Roteiro { get; }
        public string Telefone { get; }
        public string Endereco { get; }
        public bool Realizado { get; }
        public SituacaoDaVisita? SituacaoDaVisita { get; }
        public ResultadoViewState Resultado { get; }
        public bool EhPessoaFisica { get; }
        public bool Excluido { get; }
        public bool Editavel { get; }

        /// <summary>
        /// Id 0 and Evento, with every other field left at its default.
        /// </summary>
        public static DetalheAgendaViewState CreatePlaceholder() => new DetalheAgendaViewState(0, DetalheAgendaModelEnum.Evento);

        /// <summary>
        /// Fully filled sample item; the parameters after the visit situation keep their defaults,
        /// so Resultado becomes the placeholder, Excluido stays false and Editavel is false.
        /// </summary>
        public static DetalheAgendaViewState CreateLoremIpsum() => new DetalheAgendaViewState(
            1,
            DetalheAgendaModelEnum.Evento,
            DateTime.Now,
            "Cliente prefere fazer pedidos 10 dias antes do fechamento. Agendar visitas também próximo a estes dias.",
            1,
            "Ferreira Decorações Ltda",
            "00.000.000/0001-00",
            0,
            "Carlos Pereira",
            TiposDeEventoEnum.Whatsapp,
            "Rota Zona Sul",
            "00 0000-0000",
            "Rua Exemplo, 100\nSala 10\nCentro, Cidade Exemplo, UF\n00000-000",
            false,
            false,
            Clientes.Atendimentos.SituacaoDaVisita.VisitaIniciada);
    }
}
