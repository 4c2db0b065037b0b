// Stand-in for Google.Android.Material.Chip.ChipGroup (material): a group of chips that, in single selection, keeps one
// checked and raises CheckedChange.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Google.Android.Material.Chip
{
    public class ChipGroup : ViewGroup
    {
        bool _protegido;

        protected ChipGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ChipGroup(Context context) : base(context) { }
        public ChipGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ChipGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool SingleSelection { get; set; }
        /// <summary>
        /// Only stored: unchecking the last checked chip is not prevented here, as it is in the
        /// material group.
        /// </summary>
        public bool SelectionRequired { get; set; }
        public bool SingleLine { get; set; }
        public int ChipSpacingHorizontal { get; set; }
        public int ChipSpacingVertical { get; set; }
        public void SetChipSpacing(int chipSpacing) { ChipSpacingHorizontal = ChipSpacingVertical = chipSpacing; }

        public int CheckedChipId
        {
            get
            {
                if (!SingleSelection) return NoId;
                var ids = CheckedChipIds;
                return ids.Count > 0 ? ids[0] : NoId;
            }
        }

        public IList<int> CheckedChipIds
        {
            get
            {
                var ids = new List<int>();
                for (int i = 0; i < ChildCount; i++)
                    if (GetChildAt(i) is Chip c && c.Checked) ids.Add(c.Id);
                return ids;
            }
        }

        public void Check(int id)
        {
            if (FindViewById(id) is Chip c) c.Checked = true;
        }

        public void ClearCheck()
        {
            for (int i = 0; i < ChildCount; i++)
                if (GetChildAt(i) is Chip c) c.Checked = false;
        }

        protected override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            // A chip that is already checked when it is added does not uncheck the others here;
            // the material group keeps single selection by unchecking them.
            if (child is Chip chip)
            {
                if (chip.Id == NoId) chip.Id = GenerateViewId();
                chip.CheckedChange += (s, e) => ChipMudou(chip, e.IsChecked);
            }
        }

        void ChipMudou(Chip chip, bool marcado)
        {
            if (_protegido) return;
            if (SingleSelection && marcado)
            {
                _protegido = true;
                try
                {
                    for (int i = 0; i < ChildCount; i++)
                        if (GetChildAt(i) is Chip outro && outro != chip) outro.Checked = false;
                }
                finally { _protegido = false; }
            }
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, CheckedChipId));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(ChipGroup group, int checkedId) { Group = group; CheckedId = checkedId; }
            public ChipGroup Group { get; }
            public int CheckedId { get; }
        }
    }
}
