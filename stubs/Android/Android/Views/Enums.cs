// Stand-in for the Android.Views enums (Mono.Android): ViewStates, GravityFlags, Keycode, MotionEventActions, SoftInput...
using System;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Top = 48, Bottom = 80,
        Center = 17, FillHorizontal = 7, FillVertical = 112, Fill = 119, ClipHorizontal = 8, ClipVertical = 128,
        RelativeLayoutDirection = 8388608, Start = 8388611, End = 8388613
    }

    public enum ImportantForAutofill { Auto = 0, Yes = 1, No = 2, YesExcludeDescendants = 4, NoExcludeDescendants = 8 }

    public enum TextAlignment { Inherit = 0, Gravity = 1, TextStart = 2, TextEnd = 3, Center = 4, ViewStart = 5, ViewEnd = 6 }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0, LowProfile = 1, HideNavigation = 2, Fullscreen = 4, LayoutStable = 256, LayoutHideNavigation = 512,
        LayoutFullscreen = 1024, Immersive = 2048, ImmersiveSticky = 4096, LightStatusBar = 8192
    }

    public enum StatusBarVisibility { Visible = 0, Hidden = 1 }

    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, HoverMove = 7, Scroll = 8,
        HoverEnter = 9, HoverExit = 10, Mask = 255, PointerIndexMask = 65280, PointerIndexShift = 8,
        Pointer1Down = 5, Pointer2Down = 261, Pointer3Down = 517, Pointer1Up = 6, Pointer2Up = 262, Pointer3Up = 518
    }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    /// <summary>
    /// Only some Android key codes are declared. Letter keys and most others have no name here.
    /// </summary>
    public enum Keycode
    {
        Unknown = 0, Back = 4, Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14,
        Num8 = 15, Num9 = 16, DpadUp = 19, DpadDown = 20, DpadLeft = 21, DpadRight = 22, DpadCenter = 23, Comma = 55,
        Period = 56, Tab = 61, Space = 62, Enter = 66, Del = 67, Minus = 69, Menu = 82, Search = 84, Escape = 111,
        ForwardDel = 112, NumpadEnter = 160
    }

    [Flags]
    public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4,
        StateAlwaysVisible = 5, MaskState = 15, AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32,
        AdjustNothing = 48, MaskAdjust = 240, IsForwardNavigation = 256
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public enum WindowFeatures
    {
        OptionsPanel = 0, NoTitle = 1, Progress = 2, LeftIcon = 3, RightIcon = 4, IndeterminateProgress = 5,
        ContextMenu = 6, CustomTitle = 7, ActionBar = 8, ActionBarOverlay = 9, ActionModeOverlay = 10,
        SwipeToDismiss = 11, ContentTransitions = 12, ActivityTransitions = 13
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 2, NotFocusable = 8, NotTouchModal = 32, KeepScreenOn = 128, LayoutNoLimits = 512,
        Fullscreen = 1024, ForceNotFullscreen = 2048, Secure = 8192, TranslucentStatus = 67108864,
        TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = int.MinValue
    }
}
