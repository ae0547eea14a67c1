// Stand-in for Android.Graphics (colours, paint, a canvas that draws nothing),
// Android.Graphics.Drawables (resource, colour and state-list drawables), ColorStateList and the
// property animator (Android.Animation.ObjectAnimator: the end value is set at once).
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public readonly struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public static implicit operator int(Color color) => color._argb;

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8) throw new ArgumentException("Unknown color");
            int value = int.Parse(hex, NumberStyles.HexNumber);
            return new Color(hex.Length == 6 ? unchecked((int)0xFF000000) | value : value);
        }

        public static Color Rgb(int red, int green, int blue) => new(unchecked((int)0xFF000000) | (red & 255) << 16 | (green & 255) << 8 | blue & 255);
        public static int GetRedComponent(int color) => color >> 16 & 255;
        public static int GetGreenComponent(int color) => color >> 8 & 255;
        public static int GetBlueComponent(int color) => color & 255;

        public static Color Black => new(unchecked((int)0xFF000000));
        public static Color White => new(unchecked((int)0xFFFFFFFF));
        public static Color MediumSeaGreen => new(unchecked((int)0xFF3CB371));
        public static Color RoyalBlue => new(unchecked((int)0xFF4169E1));
        public static Color LightCoral => new(unchecked((int)0xFFF08080));
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, StrikeThruText = 16 }

    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public float TextSize { get; set; } = 12;
        public bool AntiAlias { get; set; }
        public int Alpha { get; set; } = 255;
        public Align TextAlign { get; set; }

        public enum Align { Left, Right }
    }

    public class Rect(int left, int top, int right, int bottom) : Java.Lang.Object
    {
        public Rect() : this(0, 0, 0, 0) { }
        public int Left { get; set; } = left;
        public int Top { get; set; } = top;
        public int Right { get; set; } = right;
        public int Bottom { get; set; } = bottom;
    }

    public class RectF(float left, float top, float right, float bottom) : Java.Lang.Object;

    /// <summary>Nothing is rasterised (the device shows no pixels).</summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawRect(RectF rect, Paint paint) { }
        public void DrawRect(Rect rect, Paint paint) { }
        public void DrawText(string text, float x, float y, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource (or a colour resource used as one), by id.</summary>
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(int resId) { ResId = resId; }
        protected Drawable() { }
        internal int ResId { get; }
        public Rect Bounds { get; set; } = new();
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public void SetAlpha(int alpha) { }
        public virtual void Draw(Canvas canvas) { }
    }

    /// <summary>Colours are not shown on the device (backgrounds show by resource name).</summary>
    public class ColorDrawable(Color color) : Drawable;

    public class StateListDrawable : Drawable
    {
        public void AddState(int[] stateSet, Drawable drawable) { }
    }
}

namespace Android.Content.Res
{
    /// <summary>A colour selector resource (res/color); text colours are not shown on the device.</summary>
    public class ColorStateList : Java.Lang.Object
    {
        internal ColorStateList() { }
    }
}

namespace Android.Animation
{
    /// <summary>Sets the property's last value when started (the animation has run).</summary>
    public class ObjectAnimator : Animator
    {
        readonly Views.View _target;
        readonly string _property;
        readonly float[] _values;
        ObjectAnimator(Java.Lang.Object target, string property, float[] values) { _target = (Views.View)target; _property = property; _values = values; }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new(target, propertyName, values);
        public void SetAutoCancel(bool cancel) { }
        public ObjectAnimator SetDuration(long duration) => this;
        public void SetInterpolator(ITimeInterpolator value) { }

        public void Start()
        {
            if (_property != "y") throw new ArgumentException($"no property {_property} here");
            _target.SetY(_values[^1]);
        }
    }
}
