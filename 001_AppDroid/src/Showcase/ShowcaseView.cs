/*
 * Draws a tutorial overlay that adds itself to the Activity window's decor root view when
 * constructed. It dims the screen, cuts a transparent circle around a target view and draws a
 * highlight drawable there. A title and wrapped detail text go in the largest free area around it.
 * InsertShowcaseView sets the text and passes the target to SetShowcaseView, which waits for
 * layout, measures the target and places the end button; DispatchDraw renders from that shared
 * state. Touches are consumed or passed through per ConfigOptions, and a child hand view can be
 * animated through AnimationUtils.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Android.Views.ViewGroup;

namespace App.Droid.Showcase
{
    public class ShowcaseView : RelativeLayout, View.IOnClickListener, View.IOnTouchListener
    {
        private Activity mContext;
        /// <summary>
        /// Invoked from DispatchDraw once drawing has failed at least three times; mQtdeErros
        /// counts those failures and InsertShowcaseView resets it.
        /// </summary>
        private Action mCallbackErro;
        private int mQtdeErros;

        public ConfigOptions mOptions;
        private bool hasCustomClickListener;
        /// <summary>
        /// A value of -1 means no target has been measured yet, and DispatchDraw then draws only
        /// the child views.
        /// </summary>
        private float showcaseX = -1, showcaseY = -1, showcaseRadius = -1;
        private float metricScale = 1f;
        /// <summary>
        /// Center used for the last voidedArea; MakeVoidedRect compares against it to decide
        /// whether the rectangle must be rebuilt.
        /// </summary>
        private float legacyShowcaseX = -1, legacyShowcaseY = -1;
        private Paint mPaintTitle;
        private Paint mEraser;
        private TextPaint mPaintDetail;
        private Color backColor;
        private Drawable showcase;
        private Button mEndButton;
        private IOnShowcaseEventListener mEventListener;
        private Rect voidedArea;
        private string mTitleText, mSubText;
        private Color detailTextColor;
        private Color titleTextColor;
        private DynamicLayout mDynamicDetailLayout;
        /// <summary>
        /// Holds [x, y, maxWidth] from GetBestTextPosition: the title baseline origin and the wrap
        /// width for the detail text.
        /// </summary>
        private float[] mBestTextPosition;
        /// <summary>
        /// Set by SetText so the next draw recomputes the text position and detail layout even if
        /// the target did not move.
        /// </summary>
        private bool mAlteredText;
        private string buttonText;
        private View mHandy;

        public ShowcaseView(Activity context) : base(context)
        {
            Init(context, null, 0);
        }

        public ShowcaseView(Activity context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs, 0);
        }

        public ShowcaseView(Activity context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context, attrs, defStyle);
        }

        /// <summary>
        /// Runs from every constructor. It stores colors and density, inflates the end button and
        /// the hand view, and adds the hand as an invisible child (alpha 0). The overlay is
        /// attached to the decor root view right away, so constructing one already covers the
        /// window.
        /// </summary>
        void Init(Activity context, IAttributeSet attrs, int defStyle)
        {
            backColor = Color.ParseColor("#CC777777");
            detailTextColor = Color.ParseColor("#FFFFFFFF");
            titleTextColor = Color.ParseColor("#FFFFFFFF");

            buttonText = this.Resources.GetString(2131951995);
            metricScale = this.Context.Resources.DisplayMetrics.Density;

            mEndButton = (Button)LayoutInflater.From(context).Inflate(2131558759, null);

            ConfigOptions op = new ConfigOptions();
            this.mOptions = op;

            mHandy = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(2131558581, null);
            AnimationUtils.Hide(mHandy);
            AddView(mHandy);

            mContext = context;

            ((ViewGroup)mContext.Window.DecorView.RootView).AddView(this);
        }

        /// <summary>
        /// Called from the posted block in SetShowcaseView on each call, so the paints are rebuilt
        /// each time. The end button is added only while it has no parent. Colors set earlier
        /// through SetTextColors are applied here.
        /// </summary>
        void Init()
        {
            showcase = ContextCompat.GetDrawable(Context, 2131230965);
            // The cut-out radius is 94 dp, for example 188 px at density 2; OnTouch uses the same
            // radius.
            showcaseRadius = metricScale * 94;

            var pdMode = new PorterDuffXfermode(PorterDuff.Mode.Multiply);

            SetOnTouchListener(this);

            mPaintTitle = new Paint();
            mPaintTitle.Color = titleTextColor;
            mPaintTitle.SetShadowLayer(2.0f, 3.0f, 3.0f, Color.Black);
            mPaintTitle.TextSize = 24f * metricScale;
            mPaintTitle.AntiAlias = true;

            mPaintDetail = new TextPaint();
            mPaintDetail.Color = detailTextColor;
            mPaintDetail.SetShadowLayer(2.0f, 3.0f, 3.0f, Color.Black);
            mPaintDetail.TextSize = 16f * metricScale;
            mPaintDetail.AntiAlias = true;

            // A fully transparent source under Multiply gives transparent pixels, so drawing the
            // circle with this paint clears a hole in the dimmed bitmap.
            mEraser = new Paint();
            mEraser.Color = Color.White;
            mEraser.Alpha = 0;
            mEraser.SetXfermode(pdMode);
            // Default placement is bottom-right with 12 dp margins and a 70 dp height.
            // SetShowcaseView replaces these parameters after measuring the target.
            if (!mOptions.noButton)
            {
                if (mEndButton.Parent == null)
                {
                    RelativeLayout.LayoutParams lps = (RelativeLayout.LayoutParams)GenerateDefaultLayoutParams();
                    lps.AddRule(LayoutRules.AlignParentBottom);
                    lps.AddRule(LayoutRules.AlignParentRight);
                    int margin = (int)(metricScale * 12);
                    lps.SetMargins(margin, margin, margin, margin);
                    lps.Height = (int)(metricScale * 70);
                    lps.Width = ViewGroup.LayoutParams.WrapContent;
                    mEndButton.LayoutParameters = lps;
                    mEndButton.Text = !string.IsNullOrEmpty(mOptions.buttonText) ? mOptions.buttonText : this.Resources.GetString(2131951995);
                    // A listener given to OverrideButtonClick before this point is not
                    // overwritten.
                    if (!hasCustomClickListener)
                    {
                        mEndButton.SetOnClickListener(this);
                    }
                    AddView(mEndButton);
                }
            }
        }

        /// <summary>
        /// Posting defers the work until the view has been laid out, so its width, height and
        /// window location are valid. For a 200x80 view at (100, 300) the center becomes (200,
        /// 340).
        /// </summary>
        public void SetShowcaseView(View view)
        {
            view.Post(() =>
            {
                Init();

                var itemPosition = new int[2];

                view.GetLocationInWindow(itemPosition);

                showcaseX = itemPosition[0] + view.Width / 2;
                showcaseY = itemPosition[1] + view.Height / 2;

                // When the text starts at y = 500 px at density 2, the button goes 200 dp lower at
                // 900 px. It is pinned top-left there if the root height exceeds 900 plus its 140
                // px height; otherwise it drops to the bottom-right corner.
                if (!mOptions.noButton)
                {
                    RelativeLayout.LayoutParams lps = (RelativeLayout.LayoutParams)GenerateDefaultLayoutParams();
                    int margin = (int)(metricScale * 12);
                    lps.SetMargins(margin, margin, margin, margin);
                    lps.Height = (int)(metricScale * 70);
                    lps.Width = ViewGroup.LayoutParams.WrapContent;
                    MakeVoidedRect();

                    mBestTextPosition = GetBestTextPosition(Width, Height);

                    int xPos = (int)mBestTextPosition[0];
                    int yPos = (int)mBestTextPosition[1] + (int)(metricScale * 200);
                    ViewGroup rootView = mContext.Window.DecorView.RootView as ViewGroup;
                    if (rootView.MeasuredHeight > yPos + lps.Height)
                    {
                        lps.AddRule(LayoutRules.AlignParentTop);
                        lps.AddRule(LayoutRules.AlignParentLeft);
                        lps.LeftMargin = xPos;
                        lps.TopMargin = yPos;
                    }
                    else
                    {
                        lps.AddRule(LayoutRules.AlignParentBottom);
                        lps.AddRule(LayoutRules.AlignParentRight);
                    }

                    mEndButton.LayoutParameters = lps;

                }

                Invalidate();

            });
        }

        /// <summary>
        /// A null listener restores this view's own OnClick, which hides the overlay. The flag is
        /// set even when the button is null, so a later Init() keeps whatever listener is chosen.
        /// </summary>
        public void OverrideButtonClick(IOnClickListener listener)
        {
            if (mEndButton != null)
            {
                mEndButton.SetOnClickListener(listener != null ? listener : this);
            }
            hasCustomClickListener = true;
        }

        public void SetOnShowcaseEventListener(IOnShowcaseEventListener listener)
        {
            mEventListener = listener;
        }

        /// <summary>
        /// Renders the dimmed layer into an off-screen full-size bitmap so the circle can erase
        /// pixels of that layer only, then copies it onto the real canvas. The bitmap is recycled
        /// each frame.
        /// </summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            try
            {
                if (showcaseX < 0 || showcaseY < 0)
                {
                    base.DispatchDraw(canvas);
                    return;
                }

                Bitmap bitmap = Bitmap.CreateBitmap(MeasuredWidth, MeasuredHeight, Bitmap.Config.Argb8888);
                Canvas osCanvas = new Canvas(bitmap);
                osCanvas.DrawColor(backColor);
                if (!mOptions.noCircle)
                {
                    osCanvas.DrawCircle(showcaseX, showcaseY, showcaseRadius, mEraser);
                }
                // MakeVoidedRect is the left operand, so it always runs and keeps voidedArea
                // current even when the text change alone would already force a relayout.
                var hasUpdatedLabels = MakeVoidedRect() || mAlteredText;
                mAlteredText = false;
                showcase.SetBounds(voidedArea.Left, voidedArea.Top, voidedArea.Right, voidedArea.Bottom);
                if (!mOptions.noCircle)
                {
                    showcase.Draw(osCanvas);
                }

                canvas.DrawBitmap(bitmap, 0, 0, null);
                try
                {
                    try
                    {
                        osCanvas.SetBitmap(null);
                    }
                    catch (Java.Lang.NullPointerException)
                    {
                    }
                    catch (System.Exception)
                    {
                    }
                }
                finally
                {
                    bitmap.Recycle();
                    bitmap.Dispose();
                    bitmap = null;
                }

                // Text is drawn after the bitmap so the dimming does not cover it. The detail text
                // starts 12 dp below the title baseline and wraps at the stored maximum width.
                if (!TextUtils.IsEmpty(mTitleText) || !TextUtils.IsEmpty(mSubText))
                {
                    if (hasUpdatedLabels)
                    {
                        mBestTextPosition = GetBestTextPosition(canvas.Width, canvas.Height);
                    }
                    if (!TextUtils.IsEmpty(mTitleText))
                    {
                        canvas.DrawText(mTitleText, mBestTextPosition[0], mBestTextPosition[1], mPaintTitle);
                    }
                    if (!TextUtils.IsEmpty(mSubText))
                    {
                        canvas.Save();

                        if (hasUpdatedLabels)
                        {
                            mDynamicDetailLayout = new DynamicLayout(mSubText, mPaintDetail, ((Java.Lang.Number)mBestTextPosition[2]).IntValue(), Android.Text.Layout.Alignment.AlignNormal, 1.2f, 1f, true);
                        }
                        canvas.Translate(mBestTextPosition[0], mBestTextPosition[1] + 12 * metricScale);
                        mDynamicDetailLayout.Draw(canvas);
                        canvas.Restore();
                    }
                }
            }
            catch (System.Exception)
            {
                System.GC.Collect(System.GC.MaxGeneration);
                mQtdeErros++;
                if (mQtdeErros >= 3)
                {
                    if (mCallbackErro != null)
                        mCallbackErro();
                }
            }

            // Children (hand and end button) are drawn last, on top of the overlay, whether
            // drawing succeeded or not.
            base.DispatchDraw(canvas);
        }

        /**
         *
         * @param canvasW
         * @param canvasH
         * @return the best area (outside circle bounds) for text to position itself at in the canvas.  Array of floats corresponding to X,Y, and max width
         */
        private float[] GetBestTextPosition(int canvasW, int canvasH)
        {
            // Compares the four free margins around voidedArea. Ties keep the earlier side in the
            // order top, bottom, left, right. On a 1080x1920 canvas with voidedArea (440, 800,
            // 640, 1000), top is 800, bottom 920 and left/right 440, so the text goes below at y =
            // 1000 + 16 dp.
            float maxArea = voidedArea.Top;
            string bestArea = "top";

            float bottomArea = canvasH - voidedArea.Bottom;
            if (bottomArea > maxArea)
            {
                maxArea = bottomArea;
                bestArea = "bottom";
            }

            float leftArea = voidedArea.Left;
            if (leftArea > maxArea)
            {
                maxArea = leftArea;
                bestArea = "left";
            }

            float rightArea = canvasW - voidedArea.Right;
            if (rightArea > maxArea)
            {
                maxArea = rightArea;
                bestArea = "right";
            }

            float xPos = 0, yPos = 0, maxWidth = 0;
            switch (bestArea)
            {
                case "top":
                    xPos = 10 * metricScale;
                    // The title baseline is 128 dp above the highlight, leaving room for the
                    // detail lines under it.
                    yPos = voidedArea.Top - 128 * metricScale;
                    maxWidth = canvasW - 48 * metricScale;
                    break;
                case "bottom":
                    xPos = 10 * metricScale;
                    yPos = voidedArea.Bottom + 16 * metricScale;
                    maxWidth = canvasW - 48 * metricScale;
                    break;
                case "left":
                    xPos = 10 * metricScale;
                    yPos = canvasH / 3;
                    maxWidth = voidedArea.Left - 16 * metricScale;
                    break;
                case "right":
                    xPos = voidedArea.Right + 16 * metricScale;
                    yPos = canvasH / 3;
                    maxWidth = canvasW - voidedArea.Right - 16 * metricScale;
                    break;
            }
            return new float[] { xPos, yPos, maxWidth };
        }

        /**
         * Determines if new voided rect has to be calculated based on currently showcased view
         * @return true if voidedrect was altered, false otherwise.
         */
        private bool MakeVoidedRect()
        {
            if (voidedArea == null || showcaseX != legacyShowcaseX || showcaseY != legacyShowcaseY)
            {
                var x = (int)showcaseX;
                var y = (int)showcaseY;
                var w = showcase.IntrinsicWidth;
                var h = showcase.IntrinsicHeight;
                // Without a circle there is no highlight to avoid, so the rectangle becomes a
                // 1-pixel marker at one eighth of the width and two thirds of the height. A
                // 1080x1920 root gives (135, 1280, 136, 1279), which usually sends the text into
                // the top area.
                if (mOptions.noCircle)
                {
                    ViewGroup rootView = mContext.Window.DecorView.RootView as ViewGroup;
                    var measuredH = rootView.MeasuredHeight;
                    var measuredW = rootView.MeasuredWidth;
                    voidedArea = new Rect(measuredW / 8, measuredH - measuredH / 3, (measuredW / 8) + 1, (measuredH - measuredH / 3) - 1);
                }
                else
                {
                    // A drawable-sized box centered on the target; integer halving means a
                    // 201-px-wide drawable spans 200 px.
                    voidedArea = new Rect(x - w / 2, y - h / 2, x + w / 2, y + h / 2);
                }
                legacyShowcaseX = showcaseX;
                legacyShowcaseY = showcaseY;
                return true;
            }
            return false;
        }


        public void OnClick(View view)
        {
            Hide();
        }

        /// <summary>
        /// The listener is notified before the view is set to Gone, so it still sees the overlay as
        /// visible.
        /// </summary>
        public void Hide()
        {
            if (mEventListener != null)
            {
                mEventListener.OnShowcaseViewHide(this);
            }

            this.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Undoes the attachment made in the constructor; hiding alone leaves the overlay in the
        /// view tree.
        /// </summary>
        public void RemoveFromParent()
        {
            ((ViewGroup)mContext.Window.DecorView.RootView).RemoveView(this);
        }

        public void Show()
        {
            if (mEventListener != null)
            {
                mEventListener.OnShowcaseViewShow(this);
            }

            this.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Measures the straight-line distance from the touch's raw coordinates to the highlight
        /// center. With hideOnClickOutside on, a touch beyond the radius hides the overlay and is
        /// consumed. With block off every touch passes through. Otherwise touches outside the
        /// circle are consumed and those inside pass to the target, so only the highlighted control
        /// stays usable.
        /// </summary>
        public bool OnTouch(View view, MotionEvent motionEvent)
        {
            float xDelta = Math.Abs(motionEvent.RawX - showcaseX);
            float yDelta = Math.Abs(motionEvent.RawY - showcaseY);

            double distanceFromFocus = System.Math.Sqrt(System.Math.Pow(xDelta, 2) + System.Math.Pow(yDelta, 2));

            if (mOptions.hideOnClickOutside && distanceFromFocus > showcaseRadius)
            {
                this.Hide();
                return true;
            }

            if (mOptions.block == false)
            {
                return false;
            }
            return distanceFromFocus > showcaseRadius;
        }

        /// <summary>
        /// The paints may not exist until SetShowcaseView has run, so the colors are also stored
        /// for Init() to apply.
        /// </summary>
        public void SetTextColors(Color titleTextColor, Color detailTextColor)
        {
            this.titleTextColor = titleTextColor;
            this.detailTextColor = detailTextColor;
            if (mPaintTitle != null)
            {
                mPaintTitle.Color = titleTextColor;
            }
            if (mPaintDetail != null)
            {
                mPaintDetail.Color = detailTextColor;
            }
            this.Invalidate();
        }

        public void SetText(int titleTextResId, int subTextResId)
        {
            string title = Context.Resources.GetString(titleTextResId);
            string subtitle = Context.Resources.GetString(subTextResId);
            SetText(title, subtitle);
        }

        public void SetText(string titleText, string subText)
        {
            mTitleText = titleText;
            mSubText = subText;
            mAlteredText = true;
            Invalidate();
        }

        #region Inserir ShowCaseView(s)
        /// <summary>
        /// The overlay is made transparent here and becomes visible only through FadeInShowcaseView
        /// or by setting alpha otherwise. SetText runs synchronously while the target measurement
        /// is still posted, so the first draw after layout sees the altered-text flag.
        /// </summary>
        public void InsertShowcaseView(View viewToShowcase, Activity activity, string title, string detailText, Action callbackErro)
        {
            mCallbackErro = callbackErro;
            mQtdeErros = 0;

            AnimationUtils.Hide(this);
            SetShowcaseView(viewToShowcase);
            SetText(title, detailText);
        }

        public void InsertShowcaseView(int showcaseViewId, Activity activity, string title, string detailText, Action callbackErro)
        {
            mCallbackErro = callbackErro;
            mQtdeErros = 0;
            // If no view has that ID, nothing is shown, though the error callback and counter have
            // already been reset.
            View tmpView = activity.FindViewById<View>(showcaseViewId);
            if (tmpView != null)
            {
                InsertShowcaseView(tmpView, activity, title, detailText, callbackErro);
            }
        }

        public void InsertShowcaseView(View showcase, Activity activity)
        {
            InsertShowcaseView(showcase, activity, null, null, null);
        }
        #endregion

        #region Animacao
        /// <summary>
        /// Sets alpha to 0 and makes the view visible before returning an animator toward alpha 1.
        /// The caller must start it.
        /// </summary>
        public Android.Animation.Animator FadeInShowcaseView(int duration)
        {
            AnimationUtils.Hide(this);
            this.Visibility = ViewStates.Visible;
            return AnimationUtils.CreateFadeInAnimation(this, duration);
        }

        public Android.Animation.Animator FadeInShowcaseView()
        {
            AnimationUtils.Hide(this);
            this.Visibility = ViewStates.Visible;
            return AnimationUtils.CreateFadeInAnimation(this);
        }

        /// <summary>
        /// Only fades alpha to 0 and leaves Visibility unchanged.
        /// </summary>
        public Android.Animation.Animator FadeOutShowcaseView(int duration)
        {
            return AnimationUtils.CreateFadeOutAnimation(this, duration);
        }

        public Android.Animation.Animator FadeOutShowcaseView()
        {
            return AnimationUtils.CreateFadeOutAnimation(this);
        }

        private class AnimationEndListenerCustomFadeOutShowcase : AnimationUtils.AnimationEndListener
        {
            ShowcaseView scv;
            public AnimationEndListenerCustomFadeOutShowcase(ShowcaseView scv) { this.scv = scv; }

            public void OnAnimationEnd()
            {
                scv.Visibility = ViewStates.Gone;
            }
        }

        #region ANIMA SCROLL
        /// <summary>
        /// The returned animator has no update listener, so its values are not applied to the
        /// ScrollView.
        /// </summary>
        public Android.Animation.Animator AnimateYScrollView(ScrollView view, int y_inicio, int y_fim, int duration)
        {
            return AnimationUtils.CreateYScrollAnimation(view, y_inicio, y_fim, duration, null, null);
        }

        /**
         * Inicia a animação de scroll vertical da <b>ScrollView</b>
         * @param view			ScrollView que irá animar
         * @param y_inicio		Scroll inicial
         * @param y_fim			Scroll final
         * @param duration	Duração da animação
         * @param atStart	    Execução no início da animação
         * @param atEnd		    Execução no final da animação
         * @return
         */
        public Android.Animation.Animator AnimateYScrollView(ScrollView view, int y_inicio, int y_fim, int duration, Action atStart, Action atEnd)
        {
            // ScrollUpdateListener scrolls the view to each animated value, and HandListener runs
            // the start and end actions.
            return AnimationUtils.CreateYScrollAnimation(view, y_inicio, y_fim, duration, new HandListener(atStart, atEnd), new ScrollUpdateListener(view));
        }
        #endregion

        #region ANIMA MAO
        /// <summary>
        /// Hides the hand and returns a zero-duration animation that places it at x, y through its
        /// "x" and "y" properties, so the caller can fade it in at that spot afterward.
        /// </summary>
        public Android.Animation.Animator SetUpHand(int x, int y)
        {
            AnimationUtils.Hide(mHandy);
            return AnimationUtils.SetUpView(mHandy, x, y);
        }

        public Android.Animation.Animator SetUpHand(int x, int y, Action atStart, Action atEnd)
        {
            AnimationUtils.Hide(mHandy);
            return AnimationUtils.SetUpView(mHandy, x, y, new HandListener(atStart, atEnd));
        }

        public Android.Animation.Animator FadeInHand(int duration)
        {
            return AnimationUtils.CreateFadeInAnimation(mHandy, duration);
        }

        public Android.Animation.Animator FadeInHand(int duration, Action atStart, Action atEnd)
        {
            return AnimationUtils.CreateFadeInAnimation(mHandy, duration, new HandListener(atStart, atEnd));
        }

        public Android.Animation.Animator FadeOutHand(int duration)
        {
            return AnimationUtils.CreateFadeOutAnimation(mHandy, duration);
        }

        public Android.Animation.Animator FadeOutHand(int duration, Action atStart, Action atEnd)
        {
            return AnimationUtils.CreateFadeOutAnimation(mHandy, duration, new HandListener(atStart, atEnd));
        }

        /// <summary>
        /// offsetX and offsetY are target values of the hand's x and y properties, not deltas. The
        /// optional update actions receive each animated coordinate as the movement runs.
        /// </summary>
        public Android.Animation.Animator TranslateHand(float offsetX, float offsetY, int duration, Action atStart = null, Action atEnd = null, Action<float> updateX = null, Action<float> updateY = null)
        {
            HandListener listener = new HandListener(atStart, atEnd);

            HandUpdateListener updateListenerX = updateX == null ? null : new HandUpdateListener(updateX);
            HandUpdateListener updateListenerY = updateY == null ? null : new HandUpdateListener(updateY);

            return AnimationUtils.CreateMovementAnimation(mHandy, offsetX, offsetY, duration, listener, updateListenerX, updateListenerY);
        }

        /// <summary>
        /// Adapts plain actions to Android's animator listener. Cancel and repeat are ignored, so a
        /// canceled animation runs only the end action, which Android still delivers after a
        /// cancel.
        /// </summary>
        private class HandListener : Java.Lang.Object, Android.Animation.Animator.IAnimatorListener
        {
            Action atStart;
            Action atEnd;

            public HandListener(Action atStart, Action atEnd)
            {
                this.atStart = atStart;
                this.atEnd = atEnd;
            }

            public void OnAnimationStart(Android.Animation.Animator animator)
            {
                if (atStart != null)
                {
                    atStart();
                }
            }

            public void OnAnimationEnd(Android.Animation.Animator animator)
            {
                if (atEnd != null)
                {
                    atEnd();
                }
            }

            public void OnAnimationCancel(Android.Animation.Animator animator)
            {
            }

            public void OnAnimationRepeat(Android.Animation.Animator animator)
            {
            }
        }

        private class HandUpdateListener : Java.Lang.Object, Android.Animation.ValueAnimator.IAnimatorUpdateListener
        {
            Action<float> action;

            public HandUpdateListener(Action<float> action)
            {
                this.action = action;
            }

            public void OnAnimationUpdate(Android.Animation.ValueAnimator va)
            {
                // The cast holds because every animator built with this listener animates a float
                // property.
                float newValue = (float)va.AnimatedValue;
                action(newValue);
            }
        }
        #endregion

        #region ANIMA CONDICIONAL
        private class AnimationStartListenerCustom : AnimationUtils.AnimationStartListener
        {
            ShowcaseView scv;
            public AnimationStartListenerCustom(ShowcaseView scv) { this.scv = scv; }

            public void OnAnimationStart()
            {
                scv.Visibility = ViewStates.Visible;
            }
        }
        #endregion
        #endregion

        #region INTERFACE_LISTENERS
        public interface IOnShowcaseEventListener
        {
            void OnShowcaseViewHide(ShowcaseView showcaseView);
            void OnShowcaseViewShow(ShowcaseView showcaseView);
        }

        private class ScrollUpdateListener : Java.Lang.Object, Android.Animation.ValueAnimator.IAnimatorUpdateListener
        {
            ScrollView _scrollView;

            public ScrollUpdateListener(ScrollView scrollView)
            {
                _scrollView = scrollView;
            }

            public void OnAnimationUpdate(Android.Animation.ValueAnimator va)
            {
                // The cast holds because CreateYScrollAnimation builds an integer animator; the
                // horizontal scroll position is kept as it is.
                int newValue = (int)va.AnimatedValue;
                _scrollView.ScrollTo(_scrollView.ScrollX, newValue);
            }
        }

        #endregion

        /// <summary>
        /// Read when SetShowcaseView's posted work runs and again on each draw and touch, so
        /// changes must be made before showing the target. Defaults show the button and circle,
        /// keep the overlay on outside taps and block touches outside the circle.
        /// </summary>
        public class ConfigOptions
        {
            public bool noButton = false;
            public bool noCircle = false;
            public bool hideOnClickOutside = false;
            public bool block = true;
            public string buttonText = string.Empty;
        }
    }
}
