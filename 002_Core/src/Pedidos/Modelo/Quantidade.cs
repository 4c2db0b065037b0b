/*
 * Represents an item quantity either as one decimal or as an array of per-grade entries, tagged
 * with a VersaoGrade. QuantidadeGradeString serializes the grade entries on first read and keeps
 * the result. Equality is customized so the grade array is compared by reference and not by
 * content.
 */
using System;
using System.Text;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos.Modelo
{
    public struct QuantidadeGrade
    {
        public readonly string GradesIDs;
        public readonly decimal Quantidade;

        public QuantidadeGrade(string gradesIDs, decimal quantidade)
        {
            GradesIDs = gradesIDs;
            Quantidade = quantidade;
        }
    }
    public record Quantidade
    {
        public readonly decimal QuantidadeUnica;
        public readonly QuantidadeGrade[] QuantidadeGrade;

        public readonly VersaoGrade VersaoGrade;

        private string _quantidadeGradeString;
        public string QuantidadeGradeString
        {
            get => _quantidadeGradeString ?? (_quantidadeGradeString = MontarQuantidadeGradeString());
        }
        private string MontarQuantidadeGradeString()
        {
            StringBuilder dadosGrade = new StringBuilder();

            foreach (var grade in QuantidadeGrade)
            {
                // Each entry becomes ids:quantity| with at most four decimals and no trailing
                // zeros, e.g. ids "A" with 2.50 gives "A:2.5|". The result always ends with a
                // separator and is empty when there are no entries. string.Format uses the current
                // culture, so the decimal separator may be a comma.
                dadosGrade.Append(grade.GradesIDs + ":" + string.Format("{0:0.####}",grade.Quantidade) + "|");
            }

            return dadosGrade.ToString();
        }

        public Quantidade(decimal quantidadeUnica)
        {
            QuantidadeUnica = quantidadeUnica;
            // The empty array, rather than null, makes QuantidadeGradeString return an empty
            // string instead of throwing in the foreach.
            QuantidadeGrade = Array.Empty<QuantidadeGrade>();
            VersaoGrade = VersaoGrade.Nenhuma;

            _quantidadeGradeString = null;
        }

        public Quantidade(QuantidadeGrade[] quantidadeGrade, VersaoGrade versaoGrade)
        {
            QuantidadeGrade = quantidadeGrade;
            VersaoGrade = versaoGrade;
            QuantidadeUnica = default;

            // A grade quantity without a version is coerced to GradeV2 and logged. The log records
            // Nenhuma because the dictionary is built before the reassignment. A null
            // quantidadeGrade throws at Length only in this branch.
            if (VersaoGrade == VersaoGrade.Nenhuma)
            {
                var eventoDevLog = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "VersaoGrade", VersaoGrade.ToString() },
                    { "QuantidadeGrade", QuantidadeGrade.Length.ToString() }
                };

                VersaoGrade = VersaoGrade.GradeV2;

                DevLogGateway.LogarEvento("Versão da grade inválida. Assumindo versão da grade como v2!", eventoDevLog);
            }

            _quantidadeGradeString = null;
        }

        /// <summary>
        /// Unlike the single-argument constructor, this one keeps versaoGrade as given, so a plain
        /// quantity can report UsaGrade true while its grade array is empty.
        /// </summary>
        public Quantidade(decimal quantidade, VersaoGrade versaoGrade)
        {
            QuantidadeGrade = Array.Empty<QuantidadeGrade>();
            VersaoGrade = versaoGrade;

            QuantidadeUnica = quantidade;
            _quantidadeGradeString = null;
        }

        /// <summary>
        /// Verdadeiro se a quantidade está configurada para usar grade. Só retorna falso quando <see cref="VersaoGrade.Nenhuma"/>.
        /// <para/>Não indica que a quantidade de fato está utilizando grade. Pode-se utilizar a variável <see cref="QuantidadeGrade"/> para checar.
        /// </summary>
        public bool UsaGrade()
        {
            return VersaoGrade != VersaoGrade.Nenhuma;
        }

        /// <summary>
        /// Two Quantidades holding equal but separate grade arrays are unequal. GetHashCode hashes
        /// the same array reference, which keeps hashing consistent with this check.
        /// </summary>
        public virtual bool Equals(Quantidade other)
        {
            return (object)this == other
                || (other is not null
                    && EqualityContract == other.EqualityContract
                    && QuantidadeUnica == other.QuantidadeUnica
                    && ReferenceEquals(QuantidadeGrade, other.QuantidadeGrade)
                    && VersaoGrade == other.VersaoGrade);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(EqualityContract, QuantidadeUnica, QuantidadeGrade, VersaoGrade);
        }
    }
}
