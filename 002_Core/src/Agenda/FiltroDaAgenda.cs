/*
 * Holds the criteria for listing agenda events (clients, contact type, period, dates, responsible
 * collaborators, route and display context) and builds preset filters for the initial view and the
 * badge. Preservar writes the fields into a SerializationInfo. Restaurar walks its entries and
 * matches each name in ObterDados, so the keys written by one must equal the case labels of the
 * other. Nullable values are written only when set, and a field whose key is absent keeps its
 * current value.
 */
using Core.Agenda.UI;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Core.Agenda
{
    public class FiltroDaAgenda
    {
        /// <summary>
        /// Evaluates to "FiltroDaAgenda.ContextoDeExibicao" rather than the bare property name. It
        /// must be a const so it can serve as a case label in ObterDados.
        /// </summary>
        private const string ChaveContextoDeExibicao = nameof(FiltroDaAgenda) + "." +  nameof(ContextoDeExibicao);

        public List<int?> IdDosClientes { get; set; }
        public TiposDeEventoEnum? MeioDeContato { get; set; }
        public PeriodoDoFiltroDaAgenda Periodo { get; set; }
        public DateTime? DataInicio { get; set; }
        public DateTime? DataFim { get; set; }
        public List<int> IdDosResponsaveis { get; set; }
        public int IdRoteiro { get; set; }
        public ContextoDeExibicaoDaAgenda ContextoDeExibicao { get; set; }
        /// <summary>
        /// Every key Preservar can write, optional ones included. A new persisted field needs an
        /// entry here, in Preservar and in ObterDados.
        /// </summary>
        public static IEnumerable<string> ChavesDeRestauracao => new List<string>
        {
            nameof(IdDosClientes),
            nameof(MeioDeContato),
            nameof(Periodo),
            nameof(DataInicio),
            nameof(DataFim),
            nameof(IdDosResponsaveis),
            nameof(IdRoteiro),
            ChaveContextoDeExibicao,
        };
        /// <summary>
        /// Reads DataFim.Value, so DataFim must be set. The result is true only when the end falls
        /// before today's midnight, for example yesterday at 23:59:59.
        /// </summary>
        public bool EhFiltroDeEventosAtrasados => DataFim.Value < DateTime.Today;

        /// <summary>
        /// Both lists start empty rather than null, which Preservar relies on when it enumerates
        /// and stores them.
        /// </summary>
        public FiltroDaAgenda()
        {
            IdDosClientes = new List<int?>();
            IdDosResponsaveis = new List<int>();
        }

        /// <summary>
        /// Takes the initial filter and narrows it to events up to today's last second (tomorrow's
        /// midnight minus one second), for the logged-in collaborator only.
        /// </summary>
        public static FiltroDaAgenda CriarFiltroDeBadgeDaAgenda()
        {
            var filtro = CriarFiltroInicial();
            filtro.DataFim = DateTime.Today.AddDays(1).AddSeconds(-1);
            filtro.IdDosResponsaveis = new List<int>() { Sessao.sessao.ColaboradorId };
            return filtro;
        }

        /// <summary>
        /// Personalizado is not a named case in the period extension switches, so the range runs
        /// from three months before today to three months after.
        /// </summary>
        public static FiltroDaAgenda CriarFiltroInicial()
        {
            var periodo = PeriodoDoFiltroDaAgenda.Personalizado;
            return new FiltroDaAgenda
            {
                Periodo = periodo,
                DataInicio = periodo.ObterDataInicio(),
                DataFim = periodo.ObterDataFim(),
            };
        }

        public void Preservar(SerializationInfo info)
        {
            // Stored as List<int>, the type RestaurarIdDosClientes reads back. A null entry in the
            // list cannot be cast to int and throws here.
            info.AddValue(nameof(IdDosClientes), IdDosClientes.Cast<int>().ToList());
            // Enums are stored as int, and the restore helpers read them back with GetInt16, so
            // their values must fit in a short.
            info.AddValue(nameof(Periodo), (int)Periodo);
            info.AddValue(ChaveContextoDeExibicao, (int)ContextoDeExibicao);
            info.AddValue(nameof(IdDosResponsaveis), IdDosResponsaveis);
            
            if(MeioDeContato != null)
                info.AddValue(nameof(MeioDeContato), (int)MeioDeContato);

            if(DataInicio != null)
                info.AddValue(nameof(DataInicio), DataInicio.Value.Ticks);

            if (DataFim != null)
                info.AddValue(nameof(DataFim), DataFim.Value.Ticks);

            info.AddValue(nameof(IdRoteiro), IdRoteiro);
        }

        public void Restaurar(SerializationInfo info)
        {
            // Entries arrive in the order Preservar added them. Names ObterDados does not list
            // fall through its switch and are ignored.
            var dados = info.GetEnumerator();

            while (dados.MoveNext())
            {
                var dado = dados.Current;
                ObterDados(info, dado);
            }
        }

        private void ObterDados(SerializationInfo info, SerializationEntry entrada)
        {
            var campo = entrada.Name;
            switch (campo)
            {
                case nameof(IdDosClientes):
                {
                    IdDosClientes = RestaurarIdDosClientes(info, entrada);
                    break;
                }
                case nameof(MeioDeContato):
                {
                    MeioDeContato = RestaurarMeioDeContato(info, entrada);
                    break;
                }
                case nameof(Periodo):
                {
                    Periodo = RestaurarPeriodo(info, entrada);
                    break;
                }
                case ChaveContextoDeExibicao:
                {
                    ContextoDeExibicao = RestaurarContextoDeExibicao(info, entrada);
                    break;
                }
                case nameof(DataInicio):
                {
                    DataInicio = RestaurarDataDeInicio(info, entrada);
                    break;
                }
                case nameof(DataFim):
                {
                    DataFim = RestaurarDataFim(info, entrada);
                    break;
                }
                case nameof(IdDosResponsaveis):
                {
                    IdDosResponsaveis = ObterIdDosResponsaveis(info, entrada);
                    break;
                }
                case nameof(IdRoteiro):
                {
                    IdRoteiro = RestaurarRoteiro(info, entrada);
                    break;
                }
            }
        }

        private static List<int> ObterIdDosResponsaveis(SerializationInfo info, SerializationEntry entrada)
        {
            return (List<int>)info.GetValue(entrada.Name, typeof(List<int>));
        }

        private static DateTime RestaurarDataFim(SerializationInfo info, SerializationEntry entrada)
        {
            return new DateTime(info.GetInt64(entrada.Name));
        }

        private static DateTime RestaurarDataDeInicio(SerializationInfo info, SerializationEntry entrada)
        {
            return new DateTime(info.GetInt64(entrada.Name));
        }

        private static ContextoDeExibicaoDaAgenda RestaurarContextoDeExibicao(SerializationInfo info, SerializationEntry entrada)
        {
            var valor = info.GetInt16(entrada.Name);
            return (ContextoDeExibicaoDaAgenda)valor;
        }

        private static PeriodoDoFiltroDaAgenda RestaurarPeriodo(SerializationInfo info, SerializationEntry entrada)
        {
            var valor = info.GetInt16(entrada.Name);
            return (PeriodoDoFiltroDaAgenda)valor;
        }

        private static int RestaurarRoteiro(SerializationInfo info, SerializationEntry entrada)
        {
            var valor = info.GetInt32(entrada.Name);
            return valor;
        }

        private static TiposDeEventoEnum RestaurarMeioDeContato(SerializationInfo info, SerializationEntry entrada)
        {
            var valor = info.GetInt16(entrada.Name);
            return (TiposDeEventoEnum)valor;
        }

        private List<int?> RestaurarIdDosClientes(SerializationInfo info, SerializationEntry entrada)
        {
            // Reads the List<int> that Preservar wrote and widens each ID back to int?.
            var idDosClientesVinculadosAoReagendamento = (List<int>)info.GetValue(entrada.Name, typeof(List<int>));
            return idDosClientesVinculadosAoReagendamento.Cast<int?>().ToList();
        }

        /// <summary>
        /// Shallow copy: the clone shares the IdDosClientes and IdDosResponsaveis lists with the
        /// original. Adding to a list on one changes both, but assigning a new list to one does
        /// not.
        /// </summary>
        public FiltroDaAgenda Clonar()
        {
            return (FiltroDaAgenda)MemberwiseClone();
        }
    }
}
