/*
 * Client information row with an icon, a label and an optional description.
 */
using AndroidX.Annotations;

namespace App.Droid.Clientes.AbaDados.Models;

public class SecaoInformacoesCliente : BaseSecaoDadosCliente
{
    [DrawableRes]
    public int Icone;
    
    public string Label;

    public string Descricao;
}
