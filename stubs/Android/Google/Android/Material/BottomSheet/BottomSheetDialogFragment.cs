// Stand-in for Google.Android.Material.BottomSheet.BottomSheetDialogFragment (material): a DialogFragment shown in a
// BottomSheetDialog.
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialogFragment : DialogFragment
    {
        public BottomSheetDialogFragment() { }
        protected BottomSheetDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new BottomSheetDialog(RequireContext(), Theme);
    }
}
