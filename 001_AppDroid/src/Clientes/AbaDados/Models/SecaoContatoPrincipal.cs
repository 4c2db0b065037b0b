/*
 * Contact row with an icon, a text color, an optional label and an optional click action.
 */
using AndroidX.Annotations;

namespace App.Droid.Clientes.AbaDados.Models;

public class SecaoContatoPrincipal : BaseSecaoDadosCliente
{
    [DrawableRes]
    public int Icone;

    public string Label;

    [ColorRes]
    public int CorTexto;

    public IndiceAcaoAbaDados? IndiceAcao;
}
