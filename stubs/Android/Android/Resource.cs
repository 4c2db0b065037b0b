// Stand-in for Android.Resource (Mono.Android): the framework's public resource ids (android.R), made from the
// public resources of framework-res.apk; [Recurso] gives each field its android name for Android.Host.Recursos.
using Android.Host;

namespace Android
{
    public sealed partial class Resource
    {

        [Recurso("id")]
        public sealed partial class Id
        {
            [Recurso("content")] public const int Content = 16908290;
            [Recurso("list")] public const int List = 16908298;
            [Recurso("message")] public const int Message = 16908299;
            [Recurso("text1")] public const int Text1 = 16908308;
            [Recurso("text2")] public const int Text2 = 16908309;
            [Recurso("title")] public const int Title = 16908310;
            [Recurso("button1")] public const int Button1 = 16908313;
            [Recurso("button2")] public const int Button2 = 16908314;
            [Recurso("button3")] public const int Button3 = 16908315;
            [Recurso("custom")] public const int Custom = 16908331;
            [Recurso("home")] public const int Home = 16908332;
        }

        [Recurso("layout")]
        public sealed partial class Layout
        {
            [Recurso("simple_list_item_1")] public const int SimpleListItem1 = 17367043;
            [Recurso("simple_list_item_2")] public const int SimpleListItem2 = 17367044;
            [Recurso("simple_list_item_checked")] public const int SimpleListItemChecked = 17367045;
            [Recurso("simple_spinner_item")] public const int SimpleSpinnerItem = 17367048;
            [Recurso("simple_spinner_dropdown_item")] public const int SimpleSpinnerDropDownItem = 17367049;
            [Recurso("simple_dropdown_item_1line")] public const int SimpleDropDownItem1Line = 17367050;
            [Recurso("select_dialog_item")] public const int SelectDialogItem = 17367057;
        }

        [Recurso("color")]
        public sealed partial class Color
        {
            [Recurso("white")] public const int White = 17170443;
            [Recurso("black")] public const int Black = 17170444;
            [Recurso("transparent")] public const int Transparent = 17170445;
            [Recurso("holo_green_dark")] public const int HoloGreenDark = 17170453;
            [Recurso("holo_red_dark")] public const int HoloRedDark = 17170455;
        }

        [Recurso("string")]
        public sealed partial class String
        {
            [Recurso("cancel")] public const int Cancel = 17039360;
            [Recurso("ok")] public const int Ok = 17039370;
        }
    }
}
