// Stand-in for Android.Content.ComponentName (Mono.Android): a package and a class name (the app's classes by their type).
using System;

namespace Android.Content
{
    public sealed class ComponentName : Java.Lang.Object, Android.OS.IParcelable
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context pkg, string cls) : this(pkg?.PackageName ?? Android.Host.Dispositivo.NomeDoPacote, cls) { }

        public ComponentName(Context pkg, Type cls) : this(pkg, cls.FullName) { Tipo = cls; }

        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg, cls.Tipo) { }

        public string PackageName { get; }
        public string ClassName { get; }
        public string ShortClassName => ClassName.StartsWith(PackageName + ".") ? ClassName.Substring(PackageName.Length) : ClassName;

        /// <summary>The managed type of the component when it is one of the app's classes.</summary>
        public Type Tipo { get; }

        public string FlattenToString() => PackageName + "/" + ClassName;
        public string FlattenToShortString() => PackageName + "/" + ShortClassName;

        public override string ToString() => "ComponentInfo{" + FlattenToString() + "}";
        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;
        public override int GetHashCode() => (PackageName + "/" + ClassName).GetHashCode();
    }
}
