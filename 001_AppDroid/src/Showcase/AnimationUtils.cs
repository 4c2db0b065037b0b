using Android.Animation;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;
using static Android.Animation.ValueAnimator;

namespace App.Droid.Showcase
{
    /// <summary>
    /// Factory for animators on view properties. Nothing is started here; callers must call Start.
    /// </summary>
    public class AnimationUtils
    {
        private static int DEFAULT_DURATION = 300;

        private static string ALPHA = "alpha";
        private static float INVISIBLE = 0f, VISIBLE = 1f;

        private static string COORD_X = "x";
        private static string COORD_Y = "y";

        private static int INSTANT = 0;

        /**
         * Esconder completamente uma view
         * @param view.
         */
        public static void Hide(View view)
        {
            // Changes alpha only; Visibility and touch handling are left untouched.
            view.Alpha = INVISIBLE;
        }

        /**
         * Create a new "Fade In" animation that plays over the default duration.
         * @param target	Object that has the property you're wanting to animate
         * @return	ObjectAnimator controlling the "Fade In" animation
         */
        public static ObjectAnimator CreateFadeInAnimation(Object target, Android.Animation.Animator.IAnimatorListener listener = null)
        {
            return CreateFadeInAnimation(target, DEFAULT_DURATION, listener);
        }

        /**
         * Create a new "Fade In" animation that plays over the specified duration.
         * @param target	Object that has the property you're wanting to animate
         * @param duration	Length of animation (in milliseconds)
         * @return	ObjectAnimator controlling the "Fade In" animation
         */
        public static ObjectAnimator CreateFadeInAnimation(Object target, int duration, Android.Animation.Animator.IAnimatorListener listener = null)
        {
            // With a single value, the animator starts from the property's current value, so a
            // fade-in from fully hidden needs Hide first.
            ObjectAnimator animator = ObjectAnimator.OfFloat(target, ALPHA, new float[] { VISIBLE });
            animator.SetDuration(duration);
            if (listener != null)
            {
                animator.AddListener(listener);
            }
            return animator;
        }

        /**
         * Create a new "Fade Out" animation that plays over the default duration.
         * @param target	Object that has the property you're wanting to animate
         * @return	ObjectAnimator controlling the "Fade Out" animation
         */
        public static ObjectAnimator CreateFadeOutAnimation(Object target, Android.Animation.Animator.IAnimatorListener listener = null)
        {
            return CreateFadeOutAnimation(target, DEFAULT_DURATION, listener);
        }

        /**
         * Create a new "Fade Out" animation that plays over the specified duration.
         * @param target	Object that has the property you're wanting to animate
         * @param duration	Length of animation (in milliseconds)
         * @return ObjectAnimator controlling the "Fade Out" animation
         */
        public static ObjectAnimator CreateFadeOutAnimation(Object target, int duration, Android.Animation.Animator.IAnimatorListener listener = null)
        {
            ObjectAnimator animator = ObjectAnimator.OfFloat(target, ALPHA, new float[] { INVISIBLE });
            animator.SetDuration(duration);
            if (listener != null)
            {
                animator.AddListener(listener);
            }
            return animator;
        }

        /**
         * Create an animation that moves a view to a new location, over a given duration
         * @param view 		View to animate
         * @param offsetX				X location
         * @param offsetY				Y location
         * @param moveDuration	Duration of animation
         * @return
         */
        public static AnimatorSet CreateMovementAnimation(View view, float offsetX, float offsetY, int moveDuration, Android.Animation.Animator.IAnimatorListener animListener = null, IAnimatorUpdateListener updateListenerX = null, IAnimatorUpdateListener updateListenerY = null)
        {
            AnimatorSet masterAnimatorSet = new AnimatorSet();

            // "x" and "y" are absolute positions within the parent (left plus translation), so
            // offsetX and offsetY are targets, not deltas.
            ObjectAnimator coordXAnimator = (ObjectAnimator)ObjectAnimator.OfFloat(view, COORD_X, new float[] { offsetX })
                    .SetDuration(moveDuration);
            ObjectAnimator coordYAnimator = (ObjectAnimator)ObjectAnimator.OfFloat(view, COORD_Y, new float[] { offsetY })
                .SetDuration(moveDuration);

            if (updateListenerX != null)
            {
                coordXAnimator.AddUpdateListener(updateListenerX);
            }
            if (updateListenerY != null)
            {
                coordYAnimator.AddUpdateListener(updateListenerY);
            }

            // The listener sits on the set, so start and end fire once for both axes together.
            if (animListener != null)
            {
                masterAnimatorSet.AddListener(animListener);
            }

            masterAnimatorSet
                .Play(coordXAnimator)
                .With(coordYAnimator);

            return masterAnimatorSet;
        }

        /**
         * Animacao responsavel por reposicioar uma view em x,y
         * @param view
         * @param x
         * @param y
         */
        public static AnimatorSet SetUpView(View view, float x, float y, Android.Animation.Animator.IAnimatorListener animListener = null)
        {
            // Duration 0 applies the position on the first animation frame after Start, not
            // synchronously.
            ObjectAnimator coordXAnimator = (ObjectAnimator)ObjectAnimator.OfFloat(view, COORD_X, new float[] { x }).SetDuration(INSTANT);
            ObjectAnimator coordYAnimator = (ObjectAnimator)ObjectAnimator.OfFloat(view, COORD_Y, new float[] { y }).SetDuration(INSTANT);

            var masterAnimatorSet = new AnimatorSet();

            if (animListener != null)
            {
                masterAnimatorSet.AddListener(animListener);
            }

            masterAnimatorSet
                .Play(coordXAnimator)
                .With(coordYAnimator);

            return masterAnimatorSet;
        }

        /**
         * Cria uma animacao de scroll vertical da <b>ScrollView</b>
         * @param view			ScrollView que irá animar
         * @param y_inicio		Scroll inicial
         * @param y_fim			Scroll final
         * @param duration	Duração da animação
         * @param animListener AnimationListener do inicio e fim do scroll
         * @param updateListener Listener de atualizacao do scroll
         * @return
         */
        public static ValueAnimator CreateYScrollAnimation(ScrollView view, int y_inicio, int y_fim, int duration, Android.Animation.Animator.IAnimatorListener animListener = null, IAnimatorUpdateListener updateListener = null)
        {
            ValueAnimator animator = ValueAnimator.OfInt(new int[] { y_inicio, y_fim });

            if (animListener != null)
            {
                animator.AddListener(animListener);
            }

            if (updateListener != null)
            {
                animator.AddUpdateListener(updateListener);
            }

            animator.SetDuration(duration);
            // A linear interpolator keeps the scroll speed constant; for example, 0 to 600 over
            // 1000 ms moves 0.6 px per ms.
            animator.SetInterpolator(new LinearInterpolator());
            return animator;
        }

        /// <summary>
        /// Implemented by nested listener classes in ShowcaseView.
        /// </summary>
        public interface AnimationEndListener
        {
            void OnAnimationEnd();
        }


        public interface AnimationStartListener
        {
            void OnAnimationStart();
        }
    }
}
