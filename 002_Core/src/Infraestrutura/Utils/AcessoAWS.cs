/*
 * Declares two public static read-only strings meant to hold an AWS access key pair.
 */
namespace Core.Infraestrutura.Utils
{
    public class AcessoAWS
    {
        public static readonly string API_KEY = "YOUR_AWS_ACCESS_KEY_ID";
        public static readonly string ACCESS_KEY = "YOUR_AWS_SECRET_ACCESS_KEY";
    }
}
