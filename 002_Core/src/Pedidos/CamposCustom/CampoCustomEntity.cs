/*
 * Static helpers that decide which field types are supported, convert Tipo between the enum and
 * its short-value text, and build the unit suffix for numeric fields. ObterTiposSuportados is the
 * single filter that TipoEhSuportado relies on, and through it CampoCustom and the gateway.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.CamposCustom
{
    public class CampoCustomEntity
    {
        /// <summary>
        /// When true, types in the blocked list are removed from the supported set; while the
        /// blocked list is empty, both branches yield every enum value.
        /// </summary>
        public static bool DesabilitarCamposCustomBloqueados { get; set; } = true;

        private static IEnumerable<TiposCamposCustomEdicaoPedidoEnum> _camposCustomBloqueados = new TiposCamposCustomEdicaoPedidoEnum[] { };
        private static IEnumerable<TiposCamposCustomEdicaoPedidoEnum> _tiposSuportados = System.Enum.GetValues(typeof(TiposCamposCustomEdicaoPedidoEnum)).Cast<TiposCamposCustomEdicaoPedidoEnum>();

        public static IEnumerable<TiposCamposCustomEdicaoPedidoEnum> ObterTiposSuportados()
        {
            return DesabilitarCamposCustomBloqueados
                ? _tiposSuportados.Where(tipo => !_camposCustomBloqueados.Contains(tipo))
                : _tiposSuportados;
        }

        public const string SimboloSemFormatacao = "";
        public const string SimboloPorcentagem = "%";
        public const string SimboloMonetario = "R$";

        public static bool TipoEhSuportado(string tipo)
        {
            // Matches exact text against each supported value's short form, so "3" matches but
            // "03" or a padded string does not, and null matches nothing.
            return ObterTiposSuportados().Any(t => tipo == (((short)t)).ToString());
        }

        public static TiposCamposCustomEdicaoPedidoEnum ObterTipo(string tipo)
        {
            // Does no range or support check, and non-numeric text throws, so callers test
            // TipoEhSuportado first.
            return (TiposCamposCustomEdicaoPedidoEnum)short.Parse(tipo);
        }

        public static string ObterTipoString(TiposCamposCustomEdicaoPedidoEnum tipo)
        {
            return ((short)tipo).ToString();
        }

        public static bool FormatoEhSuportado(int formato) => FormatoEhSuportado((CampoCustomNumericoFormato)formato);

        public static bool FormatoEhSuportado(CampoCustomNumericoFormato formato)
        {
            return System.Enum.IsDefined(typeof(CampoCustomNumericoFormato), formato);
        }

        public static string ObterFormato(int formato) => ObterFormato((CampoCustomNumericoFormato)formato);

        public static string ObterFormato(CampoCustomNumericoFormato formato)
        {
            switch (formato)
            {
                case CampoCustomNumericoFormato.Monetario:
                    return SimboloMonetario;
                case CampoCustomNumericoFormato.Porcentagem:
                    return SimboloPorcentagem;
                default:
                    return SimboloSemFormatacao;
            }
        }

        /// <summary>
        /// For example, name Preço with the Monetario format gives Preço (R$); an undefined format,
        /// or one without a symbol, returns the name unchanged.
        /// </summary>
        public static string ObterNomeComFormato(string nome, int formato)
        {
            if (!FormatoEhSuportado(formato))
                return nome;

            var formatacao = ObterFormato(formato);
            if (string.IsNullOrWhiteSpace(formatacao))
                return nome;

            return $"{nome} ({formatacao})";
        }
    }
}
