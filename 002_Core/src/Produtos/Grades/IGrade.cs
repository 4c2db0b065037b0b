/*
 * Defines a product grade entry, either a color or a size per TipoGrade, with display text, color,
 * a texture image, an owner id and a deleted flag.
 */
using Core.Infraestrutura;

namespace Core.Produtos.Grades
{
    public interface IGrade
    {
        int ID { get; }

        string Texto { get; set; }

        string Cor { get; set; }

        string TipoString { get; set; }

        TipoGrade Tipo { get; set; }

        bool Excluido { get; set; }

        string ImagemTexturaBase64 { get; set; }

        int RepresentadaID { get; set; }
    }

    public enum TipoGrade
    {
        Cor,
        Tamanho
    }
}
