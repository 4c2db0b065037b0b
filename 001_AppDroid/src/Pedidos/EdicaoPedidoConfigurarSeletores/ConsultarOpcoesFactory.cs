/*
 * Creates an IConsultarOpcoes implementation from a type name by reflection and passes the
 * selection list to its constructor, plus the order in the obsolete overload. If the name does not
 * resolve to a type that implements the interface, the method logs an error that includes the name
 * and returns null.
 */
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using System;
using System.Collections.Generic;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public static class ConsultarOpcoesFactory
{
    [Obsolete("Essa opção será descontinuada em breve. Recomendamos utilizar a alternativa disponível.")]
    public static IConsultarOpcoes Make(string implementationTypeName, List<OptionModel> itensSelecionados, Pedido pedido)
    {
        // Type.GetType returns null for a name that is not assembly-qualified, unless the type is
        // in the calling assembly or the core library.
        Type type = Type.GetType(implementationTypeName);

        if (type != null && typeof(IConsultarOpcoes).IsAssignableFrom(type))
            return Activator.CreateInstance(type, itensSelecionados, pedido) as IConsultarOpcoes;

        var erro = new Exception();

        DevLogGateway.LogarErro(erro, new Dictionary<string, string> { { "IConsultarOpcoes Make", $"Implementação do tipo {implementationTypeName} não encontrada" } });
        return default;
    }

    public static IConsultarOpcoes Make(string implementationTypeName, List<OptionModel> itensSelecionados)
    {
        Type type = Type.GetType(implementationTypeName);

        if (type != null && typeof(IConsultarOpcoes).IsAssignableFrom(type))
            return Activator.CreateInstance(type, itensSelecionados) as IConsultarOpcoes;

        var erro = new Exception();

        DevLogGateway.LogarErro(erro, new Dictionary<string, string> { { "IConsultarOpcoes Make", $"Implementação do tipo {implementationTypeName} não encontrada" } });
        return default;
    }
}
