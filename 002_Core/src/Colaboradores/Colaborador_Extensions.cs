/*
 * Tells whether a staff member's email is in a fixed list, using exact, case-sensitive string
 * equality. A null staff member yields false.
 */
using System;
using System.Linq;

namespace Core.Colaboradores
{
    public static class Colaborador_Extensions
    {
        private static readonly string[] emailContaTeste = { "revisao@conta-teste.example" };

        public static Boolean EhContaTeste(this Colaborador colaborador)
        {
            if(colaborador == null) return false;
            return emailContaTeste.Contains(colaborador.Email);
        }
    }
}
