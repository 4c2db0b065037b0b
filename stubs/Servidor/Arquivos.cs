// Replacement for the app's backend (a stand-in, not the product's server): the media files (product and variation
// images, over https) and the S3 bucket that problem reports are uploaded to (PUT /{bucket}/{key}, path style).
using System.Security.Cryptography;
using System.Text;

namespace Servidor;

public static class Arquivos
{
    // An 8x8 plain PNG, given for every image name.
    static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAEUlEQVR42mM40OCAFTEMLQkAovNgAapCVFsAAAAASUVORK5CYII=");

    /// <summary>GET midia/{path}: the image of a .png path.</summary>
    public static IResult Midia(string caminho) =>
        caminho.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? Results.Bytes(Png, "image/png") : Results.NotFound();

    /// <summary>
    /// PUT /{bucket}/{key} (S3 PutObject): keeps the object under the bucket folder and key; replies with its ETag.
    /// The SDK may send the body in aws-chunked encoding (chunk signatures, trailing checksums): it is decoded.
    /// </summary>
    public static async Task<IResult> GuardarObjeto(HttpContext ctx, Armazem armazem, string bucket, string chave)
    {
        using var corpo = new MemoryStream();
        await ctx.Request.Body.CopyToAsync(corpo);
        var dados = corpo.ToArray();
        var conteudo = ctx.Request.Headers["x-amz-content-sha256"].ToString();
        if (conteudo.StartsWith("STREAMING-") || ctx.Request.Headers.ContentEncoding.ToString().Contains("aws-chunked"))
            dados = Desfragmentar(dados);

        var pasta = Path.GetFullPath(Path.Combine(armazem.PastaArquivos, "s3"));
        var destino = Path.GetFullPath(Path.Combine(pasta, bucket, chave));
        if (!destino.StartsWith(pasta + Path.DirectorySeparatorChar)) return Results.BadRequest();
        Directory.CreateDirectory(Path.GetDirectoryName(destino));
        await File.WriteAllBytesAsync(destino, dados);
        ctx.Response.Headers.ETag = "\"" + Convert.ToHexString(MD5.HashData(dados)).ToLowerInvariant() + "\"";
        return Results.Ok();
    }

    /// <summary>aws-chunked: "size-in-hex[;extensions]\r\n data \r\n" until size 0, then trailers (ignored).</summary>
    static byte[] Desfragmentar(byte[] corpo)
    {
        var saida = new MemoryStream();
        var i = 0;
        while (i < corpo.Length)
        {
            var fim = Array.IndexOf(corpo, (byte)'\n', i);
            if (fim < 0) break;
            var linha = Encoding.ASCII.GetString(corpo, i, fim - i).TrimEnd('\r');
            var tamanho = Convert.ToInt32(linha.Split(';')[0], 16);
            if (tamanho == 0) break;
            saida.Write(corpo, fim + 1, tamanho);
            i = fim + 1 + tamanho + 2;
        }
        return saida.ToArray();
    }
}
