/*
 * Reads and writes typed user preferences stored as text rows in the preferencias table. Every
 * call fetches the row by key through a fresh gateway. Typed getters parse the stored text: a
 * missing row returns the default, and text that does not parse is logged and also returns the
 * default. Each SalvarPreferencia overload loads the row or creates one with the key, replaces
 * Valor with the formatted value and saves it.
 */
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Core.Infraestrutura.PreferenciasDoUsuario
{
    public class PreferenciasDoUsuarioUseCase : IPreferenciasDoUsuarioUseCase
    {
        private Preferencias ObterPreferencia(string chave)
        {
            return PreferenciasGatewaySqLiteFactory.Make().ObterPreferencia(chave);
        }

        /// <summary>
        /// Nothing is parsed here, and a row whose Valor is null also falls back to valorPadrao.
        /// </summary>
        public string ObterString(string chave, string valorPadrao)
        {
            var preferencia = ObterPreferencia(chave);

            return preferencia?.Valor ?? valorPadrao;
        }

        public int ObterInt(string chave, int valorPadrao)
        {
            var preferencia = ObterPreferencia(chave);
            if (preferencia == null)
            {
                return valorPadrao;
            }

            // Example: a row saved with SalvarPreferencia(chave, true) holds True, so ObterInt
            // logs a type mismatch and returns valorPadrao.
            if (int.TryParse(preferencia.Valor, out var result))
            {
                return result;
            }

            LogarErro(chave, preferencia.Valor, "Int");
            return valorPadrao;
        }

        public DateTime ObterDateTime(string chave, DateTime valorPadrao)
        {
            var preferencia = ObterPreferencia(chave);
            if (preferencia == null)
            {
                return valorPadrao;
            }

            // InvariantCulture with RoundtripKind reads back the O format written by
            // SalvarPreferencia. The saved value keeps its DateTimeKind of Utc, Local or
            // Unspecified.
            if (DateTime.TryParse(preferencia.Valor, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var result))
            {
                return result;
            }

            LogarErro(chave, preferencia.Valor, "DateTime");
            return valorPadrao;
        }

        public bool ObterBool(string chave, bool valorPadrao)
        {
            var preferencia = ObterPreferencia(chave);
            if (preferencia == null)
            {
                return valorPadrao;
            }

            // bool.TryParse ignores case, so the True or False written by bool.ToString parses
            // back. Text such as 1 or yes does not.
            if (bool.TryParse(preferencia.Valor, out var result))
            {
                return result;
            }

            LogarErro(chave, preferencia.Valor, "Boolean");
            return valorPadrao;
        }

        /// <summary>
        /// This only logs, and the caller still returns its default, so a key of the wrong type
        /// never throws.
        /// </summary>
        private void LogarErro(string chave, string valor, string tipo)
        {
            var excecao = new Exception(
                "Não foi possível obter o valor. A chave atual não é do mesmo tipo solicitado.");

            var parametrosAuxiliares = new Dictionary<string, string>
            {
                { "Chave", chave },
                { "Valor", valor },
                { "Tipo solicitado", tipo },
            };

            DevLogGateway.LogarErro(excecao, parametrosAuxiliares);
        }

        /// <summary>
        /// A row found by key is reused with only its Valor replaced, even if it held another type.
        /// For example, saving 5 over True leaves 5, and a later ObterBool logs and returns its
        /// default.
        /// </summary>
        public void SalvarPreferencia(string chave, string valor)
        {
            var preferencia = ObterPreferencia(chave);
            if (preferencia == null)
            {
                preferencia = new Preferencias { Chave = chave };
            }

            preferencia.Valor = valor;
            preferencia.Salvar();
        }

        public void SalvarPreferencia(string chave, int valor)
        {
            var preferencia = ObterPreferencia(chave);
            if (preferencia == null)
            {
                preferencia = new Preferencias { Chave = chave };
            }

            preferencia.Valor = valor.ToString();
            preferencia.Salvar();
        }

        public void SalvarPreferencia(string chave, DateTime valor)
        {
            var preferencia = ObterPreferencia(chave);
            if (preferencia == null)
            {
                preferencia = new Preferencias { Chave = chave };
            }

            // O is the round-trip format that ObterDateTime parses back with RoundtripKind.
            preferencia.Valor = valor.ToString("O");
            preferencia.Salvar();
        }

        public void SalvarPreferencia(string chave, bool valor)
        {
            var preferencia = ObterPreferencia(chave);
            if (preferencia == null)
            {
                preferencia = new Preferencias { Chave = chave };
            }

            // Stored as True or False, which ObterBool parses.
            preferencia.Valor = valor.ToString();
            preferencia.Salvar();
        }

        /// <summary>
        /// Returns false when the table was already empty, because no rows were deleted.
        /// </summary>
        public bool LimparPreferencias()
        {
            return PreferenciasGatewaySqLiteFactory.Make().Limpar();
        }
    }
}
