// Stand-in for Android.Gms.Common.Apis.ApiException / Statuses (Play services): a failed call with its status code.
namespace Android.Gms.Common.Apis
{
    public class ApiException : Java.Lang.Exception
    {
        public ApiException(Statuses status) : base(status.StatusCode + ": " + (status.StatusMessage ?? ""))
        {
            Status = status;
        }

        public Statuses Status { get; }
        public int StatusCode => Status.StatusCode;
    }

    public sealed class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode) : this(statusCode, null) { }
        public Statuses(int statusCode, string statusMessage)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }

        public int StatusCode { get; }
        public string StatusMessage { get; }
        public bool IsSuccess => StatusCode <= 0;

        /// <summary>
        /// This shows the bare code number. Play services shows the message or the code's name.
        /// </summary>
        public override string ToString() => "Status{statusCode=" + StatusCode + ", resolution=null}";
    }
}
