using System;
using System.ComponentModel;

namespace Core.Infraestrutura.Extensions
{
    public static class EnumExtensions
    {
        public static int BuscarIndice<T>(this T tipo)
        {
            // Returns the position in the declared value order, or -1 if the value is not defined.
            return Array.IndexOf(Enum.GetValues(tipo.GetType()), tipo);
        }

        /// <summary>
        /// Converte a string referente a um item enum no tipo informado.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct, Enum
        {
            // TryParse also accepts numeric strings, so "7" parses even when 7 is not a defined
            // member.
            if (Enum.TryParse(value, out T item))
            {
                return item;
            }

            throw new ArgumentException($@"'{value}' não é um valor válido para o enum '{typeof(T).Name}'");
        }

        /// <summary>
        /// Converte um item enum na sua descrição associada.
        /// </summary>
        public static string ToDescriptionString<T>(this T enumValue) where T : Enum
        {
            // GetField returns null for values with no named member, for example combined flags,
            // so this line would throw.
            var attributes = (DescriptionAttribute[])enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Returns an empty string when the member has no Description attribute.
            return attributes.Length > 0 ? attributes[0].Description : string.Empty;
        }
    }
} 
