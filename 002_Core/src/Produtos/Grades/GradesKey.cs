/*
 * Identifies a product variant by a color grade, a size grade or both, and converts that identity
 * to and from text such as "12#34" (color ID, then size ID). When reading text, IDs are resolved
 * either through the database or through a preloaded list of grades.
 */
using Core.Infraestrutura.Database;
using System.Linq;
using System.Collections.Generic;

namespace Core.Produtos.Grades
{
	public readonly struct GradesKey
	{
		public readonly IGrade Cor;
		public readonly IGrade Tamanho;

		public GradesKey(IGrade gradeCor, IGrade gradeTamanho)
		{
			Cor = gradeCor;
			Tamanho = gradeTamanho;
		}

		/// <summary>
		/// For "12#34", grade 12 becomes Cor and grade 34 becomes Tamanho, without checking their
		/// types. If the second part is not a number, only Cor is set. A single ID such as "12"
		/// goes to Cor or Tamanho according to that grade's type.
		/// </summary>
		public GradesKey(string str)
		{
			Cor = Tamanho = null;

			if (str.Contains("#"))
			{
                string[] splitKey = str.Split('#');

                if (!int.TryParse(splitKey[0], out int idCor))
                {
                    return;
                }

				Cor = MobileBD.bd.GetItem<Grade>(idCor);

				if (!int.TryParse(splitKey[1], out int idTam))
                {
                    return;
                }

				Tamanho = MobileBD.bd.GetItem<Grade>(idTam);

                return;
			}

            if (!int.TryParse(str, out int id))
            {
                return;
            }

			Grade g = MobileBD.bd.GetItem<Grade>(id);

			if (g == null)
            {
                return;
            }

			if (g.Tipo == TipoGrade.Cor)
			{
				Cor = g;
			}
			else
			{
				Tamanho = g;
			}
		}

		/// <summary>
		/// Parses the same way as the constructor above but looks IDs up in the given list instead
		/// of the database; an ID missing from the list leaves that part null.
		/// </summary>
		public GradesKey(string str, List<Grade> grades)
		{
			Cor = Tamanho = null;

			if (str.Contains("#"))
			{
                string[] splitKey = str.Split('#');

                if (!int.TryParse(splitKey[0], out int idCor))
                {
                    return;
                }

				Cor = grades.FirstOrDefault(g => g.ID == idCor);

                if (!int.TryParse(splitKey[1], out int idTam))
                {
                    return;
                }

				Tamanho = grades.FirstOrDefault(g => g.ID == idTam);

				return;
			}

            if (!int.TryParse(str, out int id))
            {
                return;
            }

			Grade g = grades.FirstOrDefault(gg => gg.ID == id);

            if (g == null)
            {
                return;
            }

			if (g.Tipo == TipoGrade.Cor)
			{
				Cor = g;
			}
			else
			{
				Tamanho = g;
			}
		}

		public override string ToString()
		{
			if (Cor != null && Tamanho != null)
				return Cor.ID + "#" + Tamanho.ID;
			else if (Cor != null)
				return Cor.ID.ToString();
			else
				return Tamanho.ID.ToString();
		}

		/// <summary>
		/// Keys match by grade IDs. Two keys that both lack a color compare by size, and two that
		/// both lack a size compare by color. A mixed pair, where one key has a part the other
		/// lacks, ends in a failed comparison or in the catch and yields false.
		/// </summary>
		public override bool Equals(object o)
		{
			try
			{
                if (!(o is GradesKey))
                {
                    return false;
                }

                GradesKey k1 = this;
                GradesKey k2 = (GradesKey)o;

				if (k1.Cor == null && k2.Cor == null)
					return k1.Tamanho == null ? k2.Tamanho == null : k1.Tamanho.ID == k2.Tamanho.ID;
				else if (k1.Tamanho == null && k2.Tamanho == null)
					return k1.Cor.ID == k2.Cor.ID;
				else
					return k1.Cor.ID == k2.Cor.ID && Tamanho.ID == k2.Tamanho.ID;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Combines the IDs that are present; for example, color 3 and size 5 give 3 ^ 5 = 6. A key
		/// with neither part hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			if (Cor == null) return Tamanho?.ID ?? 0;
			else if (Tamanho == null) return Cor.ID;
			else return Cor.ID ^ Tamanho.ID;
		}

		public static bool operator ==(GradesKey obj1, GradesKey obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(GradesKey obj1, GradesKey obj2)
        {
            return !obj1.Equals(obj2);
        }

		/// <summary>
		/// Joins both texts with a comma, for example "Azul,M", or returns the one that is present,
		/// or an empty string.
		/// </summary>
		public string NomeExtenso()
		{
			if (Cor != null && Tamanho != null)
			{
				return Cor.Texto + "," + Tamanho.Texto;
			}

			return Cor?.Texto ?? Tamanho?.Texto ?? string.Empty;
		}
	}
}
