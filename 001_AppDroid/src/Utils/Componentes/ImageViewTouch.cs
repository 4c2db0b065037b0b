/*
 * Shows an image that can be pinch-zoomed between minScale and maxScale and dragged, inside a
 * CustomViewPager whose swiping it turns on and off. On measure, the drawable is fitted and
 * centred in a single matrix. Touches feed a ScaleGestureDetector, whose ScaleListener multiplies
 * the zoom, and CustomOnTouchListener, which pans. After each change FixTrans clamps the
 * translation and records in isOnEdge whether the horizontal edge was reached. On finger up,
 * isOnEdge decides whether the pager may swipe again.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Object = Java.Lang.Object;
using Exception = System.Exception;
using IAttributeSet = Android.Util.IAttributeSet;

namespace App.Droid.Utils.Componentes
{
	public class ImageViewTouch : ImageView
	{
		// ===========================================================
		// Constants
		// ===========================================================

		private static int NONE = 0;
		private static int DRAG = 1;
		private static int ZOOM = 2;
		/// <summary>
		/// minScale and maxScale are static, so SetMaxZoom changes the limit for every instance.
		/// </summary>
		private static float minScale = 1f;
		private static float maxScale = 3f;
		/// <summary>
		/// A finger lift less than 3 pixels from the press on both axes counts as a click.
		/// </summary>
		private static int CLICK = 3;

		// ===========================================================
		// Fields
		// ===========================================================

		protected Matrix matrix;
		protected float[] m;

		protected PointF last = new PointF();
		protected PointF start = new PointF();
		/// <summary>
		/// Zoom relative to the fitted size. 1 means not zoomed, which is the state in which
		/// OnMeasureShared refits and the pager may swipe.
		/// </summary>
		protected float saveScale = 1f;
		protected bool isOnEdge;
		protected int viewWidth;
		protected int viewHeight;
		protected int mode = NONE;
		protected float origWidth;
		protected float origHeight;
		protected int oldMeasuredWidth;
		protected int oldMeasuredHeight;
		protected ScaleGestureDetector mScaleDetector;
		private Context context;
		private CustomViewPager _pager;
		private Produtos.DetalheImagens _detalheImagens;

		// ===========================================================
		// Constructors
		// ===========================================================

		public ImageViewTouch(Context context, CustomViewPager pager, Produtos.DetalheImagens detalheImagens) : base(context)
		{
			_pager = pager;
			_detalheImagens = detalheImagens;
			// Only this constructor sets _pager; the others reach sharedConstructing with it null.
			sharedConstructing(context);
		}

		public ImageViewTouch(Context context) : base(context)
		{
			sharedConstructing(context);
		}

		public ImageViewTouch(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			sharedConstructing(context);
		}

		private void sharedConstructing(Context context)
		{
			Clickable = true;
			if (_pager != null)
			{
				_pager._swipeEnabled = true;
			}
			this.context = context;
			mScaleDetector = new ScaleGestureDetector(context, new ScaleListener(this));
			matrix = new Matrix();
			m = new float[9];
			ImageMatrix = matrix;
			SetScaleType(ScaleType.Matrix);
			SetOnTouchListener(new CustomOnTouchListener(this));
		}

		private class CustomOnTouchListener : Object, IOnTouchListener
		{
			private ImageViewTouch _imgView;

			public CustomOnTouchListener(ImageViewTouch imgView)
			{
				_imgView = imgView;
            }

			public bool OnTouch(View v, MotionEvent ev)
			{
				try
				{
					// ReSharper disable once UnusedVariable
					bool retVal = _imgView.mScaleDetector.OnTouchEvent(ev);
					var curr = new PointF(ev.GetX(), ev.GetY());

					// At zoom 1, every touch event turns pager swiping back on.
					if (_imgView._pager != null)
					{
						if (_imgView.saveScale == 1)
						{
							_imgView._pager._swipeEnabled = true;
						}
					}

					switch (ev.Action)
					{
						case MotionEventActions.Down:
							_imgView.last.Set(curr);
							_imgView.start.Set(_imgView.last);
							_imgView.mode = DRAG;
							break;
						// Down is zero, so Down | Move equals Move and this branch handles finger
						// movement. It pans only in DRAG mode, not during a pinch.
						case MotionEventActions.Down | MotionEventActions.Move:
							if (_imgView.mode == DRAG)
							{
								float deltaX = curr.X - _imgView.last.X;
								float deltaY = curr.Y - _imgView.last.Y;
								// GetFixDragTrans zeroes the movement on an axis where the content
								// fits. For example, an 800-pixel-wide image in a 1000-pixel view
								// cannot be dragged sideways.
								float fixTransX = GetFixDragTrans(deltaX, _imgView.viewWidth, _imgView.origWidth * _imgView.saveScale);
								float fixTransY = GetFixDragTrans(deltaY, _imgView.viewHeight, _imgView.origHeight * _imgView.saveScale);
								_imgView.matrix.PostTranslate(fixTransX, fixTransY);
								_imgView.FixTrans();
								_imgView.last.Set(curr.X, curr.Y);
							}
							break;
						case MotionEventActions.Up:
							_imgView.mode = NONE;
							int xDiff = (int)System.Math.Abs(curr.X - _imgView.start.X);
							int yDiff = (int)System.Math.Abs(curr.Y - _imgView.start.Y);
							if (xDiff < CLICK && yDiff < CLICK)
							{
								_imgView.PerformClick();
							}

							if (_imgView._pager != null)
							{
								// While zoomed, the pager may swipe only if the last FixTrans
								// found the image at or past a horizontal edge.
								if (_imgView.saveScale != 1)
								{
									_imgView._pager._swipeEnabled = _imgView.isOnEdge;
								}
							}
							break;
						case MotionEventActions.PointerUp:
							_imgView.mode = NONE;
							break;
					}

					// The matrix is re-applied and the view redrawn after every event, and
					// returning true consumes the touch sequence.
					_imgView.ImageMatrix = _imgView.matrix;
					_imgView.Invalidate();
					return true; // indicate event was handled
				}
				catch (Exception e)
				{
					return false;
				}
			}
		}

		// ===========================================================
		// Sub-Classes
		// ===========================================================

		private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
		{
			private ImageViewTouch _imageViewTouch;

			public ScaleListener(ImageViewTouch imgViewTouch)
			{
				_imageViewTouch = imgViewTouch;
            }

			public override bool OnScaleBegin(ScaleGestureDetector detector)
			{
				// Swiping is disabled for the pinch, and ZOOM mode keeps the touch listener from
				// panning at the same time.
				_imageViewTouch._pager._swipeEnabled = false;
				_imageViewTouch.mode = ZOOM;
				return true;
			}

			public override bool OnScale(ScaleGestureDetector detector)
			{
				float mScaleFactor = detector.ScaleFactor;
				float origScale = _imageViewTouch.saveScale;
				_imageViewTouch.saveScale *= mScaleFactor;
				// The zoom is clamped and the factor recomputed so the matrix lands exactly on the
				// limit. At 2.5 with a factor of 1.5 the zoom would be 3.75, so it becomes 3 and
				// the factor becomes 3 / 2.5 = 1.2.
				if (_imageViewTouch.saveScale > maxScale)
				{
					_imageViewTouch.saveScale = maxScale;
					mScaleFactor = maxScale / origScale;
				}
				else if (_imageViewTouch.saveScale < minScale)
				{
					_imageViewTouch.saveScale = minScale;
					mScaleFactor = minScale / origScale;
				}

				// While the content still fits on either axis, it scales about the view centre and
				// stays centred. Otherwise it scales about the fingers' focus point.
				if (_imageViewTouch.origWidth * _imageViewTouch.saveScale <= _imageViewTouch.viewWidth || _imageViewTouch.origHeight * _imageViewTouch.saveScale <= _imageViewTouch.viewHeight)
				{
					_imageViewTouch.matrix.PostScale(mScaleFactor, mScaleFactor, _imageViewTouch.viewWidth / 2, _imageViewTouch.viewHeight / 2);
				}
				else
				{
					_imageViewTouch.matrix.PostScale(mScaleFactor, mScaleFactor, detector.FocusX, detector.FocusY);
				}

				_imageViewTouch.FixTrans();
				return true;
			}
		}

		// ===========================================================
		// Methods
		// ===========================================================

		protected override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			ResetImageTouchView();
		}

		public void ResetImageTouchView()
		{
			// Scaling by the inverse of the current zoom about the centre undoes it. At a zoom of
			// 2 the matrix is scaled by 0.5, and saveScale returns to 1.
			float scale = 1.0f / saveScale;
			saveScale = 1;
			oldMeasuredWidth = viewWidth = _pager.MeasuredWidth;
			oldMeasuredHeight = viewHeight = _pager.MeasuredHeight;
			matrix.PostScale(scale, scale, viewWidth / 2, viewHeight / 2);
			ImageMatrix = matrix;

			OnMeasureShared();
			Invalidate();
		}

		public void SetMaxZoom(float x)
		{
			maxScale = x;
		}

		private void FixTrans()
		{
			matrix.GetValues(m);
			float transX = m[Matrix.MtransX];
			float transY = m[Matrix.MtransY];

			float fixTransX = GetFixTrans(transX, viewWidth, origWidth * saveScale, true);
			float fixTransY = GetFixTrans(transY, viewHeight, origHeight * saveScale, false);

			if (fixTransX != 0 || fixTransY != 0)
			{
				matrix.PostTranslate(fixTransX, fixTransY);
            }
		}

		private float GetFixTrans(float trans, float viewSize, float contentSize, bool isX = false)
		{
			float minTrans, maxTrans;

			// The allowed translation runs from 0 to the free space when the content fits, and
			// from the negative overflow to 0 when the content is larger.
			if (contentSize <= viewSize)
			{
				minTrans = 0;
				maxTrans = viewSize - contentSize;
			}
			else
			{
				minTrans = viewSize - contentSize;
				maxTrans = 0;
            }

			if (trans < minTrans)
			{
				if (isX)
				{
					isOnEdge = true;
				}

				// Returns the shift that brings trans back to the nearest bound. With a view of
				// 1000 and content of 1500 the range is -500 to 0, so a trans of 100 yields -100.
				return -trans + minTrans;
            }

			if (trans > maxTrans)
			{
				if (isX)
				{
					isOnEdge = true;
				}

				return -trans + maxTrans;
            }

			if (isX)
			{
				// Inside the range, the X axis counts as on an edge only when the content is
				// narrower than the view.
				isOnEdge = contentSize < viewSize;
			}

			return 0;
        }

		private static float GetFixDragTrans(float delta, float viewSize, float contentSize)
		{
			if (contentSize <= viewSize)
			{
				return 0;
			}

			return delta;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			OnMeasureShared();
		}

		private void OnMeasureShared()
		{
			viewWidth = _pager.MeasuredWidth;
			viewHeight = _pager.MeasuredHeight;

			// Among other cases, this returns early while either measured dimension is still zero.
			if (oldMeasuredHeight == viewWidth && oldMeasuredHeight == viewHeight || viewWidth == 0 || viewHeight == 0)
			{
				return;
			}

			oldMeasuredHeight = viewHeight;
			oldMeasuredWidth = viewWidth;

			// Only an unzoomed image is refitted, so a measure pass keeps the user's zoom.
			if (saveScale == 1)
			{
				float scale;
				var drawable = Drawable;

				if (drawable == null || drawable.IntrinsicWidth == 0 || drawable.IntrinsicHeight == 0)
				{
					return;
				}

				int drawableIntrinsicWidth = drawable.IntrinsicWidth;
				int drawableIntrinsicHeight = drawable.IntrinsicHeight;
				float scaleX = (float) viewWidth / drawableIntrinsicWidth;
				float scaleY = (float) viewHeight / drawableIntrinsicHeight;
				// The smaller ratio fits the whole drawable. A 500 by 500 image in a 1000 by 2000
				// view gives ratios 2 and 4, so the scale is 2. That yields a 1000 by 1000 image
				// with 500 pixels of free space above and below, and origWidth and origHeight
				// become 1000.
				scale = System.Math.Min(scaleX, scaleY);
				matrix.SetScale(scale, scale);

				float redundantYSpace = viewHeight - scale * drawableIntrinsicHeight;
				float redundantXSpace = viewWidth - scale * drawableIntrinsicWidth;
				redundantYSpace /= 2;
				redundantXSpace /= 2;

				matrix.PostTranslate(redundantXSpace, redundantYSpace);

				origWidth = viewWidth - 2 * redundantXSpace;
				origHeight = viewHeight - 2 * redundantYSpace;
				ImageMatrix = matrix;
			}

			FixTrans();
		}
	}
}
