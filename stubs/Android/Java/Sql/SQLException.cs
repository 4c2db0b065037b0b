// Stand-in for Java.Sql.SQLException (Mono.Android): a database error (the namespace the app imports).
namespace Java.Sql
{
    public class SQLException : Java.Lang.Exception
    {
        public SQLException() { }
        public SQLException(string reason) : base(reason) { }
    }
}
