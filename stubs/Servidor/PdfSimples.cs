// Replacement for the app's backend API (a stand-in, not the product's server): a plain PDF
// (A4, Courier, one line of text per row) for the order and invoice files it hands out.
using System.Text;

namespace Servidor;

public static class PdfSimples
{
    const int LinhasPorPagina = 60;

    public static byte[] Gerar(string titulo, IEnumerable<string> linhas)
    {
        var latin1 = Encoding.Latin1;
        var paginas = linhas.Chunk(LinhasPorPagina).DefaultIfEmpty(Array.Empty<string>()).ToList();
        var objetos = new List<string>();
        // 1 catalog, 2 page tree, 3 font, then a page and its content for each page.
        var filhos = string.Join(" ", paginas.Select((_, i) => $"{4 + 2 * i} 0 R"));
        objetos.Add("<< /Type /Catalog /Pages 2 0 R >>");
        objetos.Add($"<< /Type /Pages /Kids [{filhos}] /Count {paginas.Count} >>");
        objetos.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
        foreach (var (pagina, i) in paginas.Select((p, i) => (p, i)))
        {
            var texto = new StringBuilder($"BT /F1 9 Tf 11 TL 36 806 Td ({Escapar(titulo)}) Tj T* T* ");
            foreach (var linha in pagina) texto.Append($"({Escapar(linha)}) Tj T* ");
            texto.Append("ET");
            objetos.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
            objetos.Add($"<< /Length {latin1.GetByteCount(texto.ToString())} >>\nstream\n{texto}\nendstream");
        }

        using var saida = new MemoryStream();
        void Escrever(string s) { var b = latin1.GetBytes(s); saida.Write(b, 0, b.Length); }
        Escrever("%PDF-1.4\n");
        var posicoes = new List<long>();
        for (var i = 0; i < objetos.Count; i++)
        {
            posicoes.Add(saida.Position);
            Escrever($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
        }
        var xref = saida.Position;
        Escrever($"xref\n0 {objetos.Count + 1}\n0000000000 65535 f \n");
        foreach (var p in posicoes) Escrever($"{p:D10} 00000 n \n");
        Escrever($"trailer\n<< /Size {objetos.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return saida.ToArray();
    }

    /// <summary>PDF string escapes; characters outside Latin-1 become '?'.</summary>
    static string Escapar(string s) =>
        new string((s ?? "").Select(c => c > 255 ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
}
