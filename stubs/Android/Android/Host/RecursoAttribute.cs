// Part of the device stand-in: names a resource class or field with its Android resource type or name (used on
// Android.Resource, whose C# names are PascalCase while Android's are snake_case).
using System;

namespace Android.Host
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RecursoAttribute : Attribute
    {
        public RecursoAttribute(string nome) { Nome = nome; }
        public string Nome { get; }
    }
}
