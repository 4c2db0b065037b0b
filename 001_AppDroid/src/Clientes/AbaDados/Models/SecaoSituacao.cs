/*
 * Situation row with an icon, icon background and text colors, a description and an optional
 * action.
 */
using AndroidX.Annotations;

namespace App.Droid.Clientes.AbaDados.Models;

public class SecaoSituacao : BaseSecaoDadosCliente
{
    [DrawableRes]
    public int Icone;

    [ColorRes]
    public int CorIconeBackground;

    [ColorRes]
    public int CorTexto;

    public string Descricao;

    public IndiceAcaoAbaDados? IndiceAcao;

    /// <summary>
    /// True only for rows with an action other than ClienteBloqueado.
    /// </summary>
    public bool Clicavel => IndiceAcao.HasValue && IndiceAcao != IndiceAcaoAbaDados.ClienteBloqueado;
}
