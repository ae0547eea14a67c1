/*
 * Drives drag-to-reorder and swipe actions on an adpOrder list through ItemTouchHelper. A long
 * press starts a drag, which turns off the sliding panel's touch and moves items through the
 * adapter; when the row is cleared, all items are written to the database once. A right swipe
 * hands the position to the hosting InventoryActivity or CategoryActivity to dismiss. A left swipe
 * springs the row back and calls that activity's long-click handler. During a swipe, OnChildDraw
 * paints a labelled delete or send background and vibrates once per threshold crossing; _vibrate
 * and _isDragging carry state between these callbacks.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using SOThree.SlidingUpPanelLib;
using PelvaNo.Activities;
using PelvaNo.Activities_Optimized;
using PelvaNo.Adapter;
using PelvaNo.Helpers;
using CategoryActivity = PelvaNo.Activities_Optimized.CategoryActivity;

namespace PelvaNo.Classes;

public class OrderCallbackEvents : ItemTouchHelper.Callback
{
    /// <summary>
    /// Set when a swipe passes 200 px and cleared only once it comes back under 50 px, so the
    /// vibration fires once per pass rather than on every drawn frame.
    /// </summary>
    private bool _vibrate;
    /// <summary>
    /// Set when a drag starts and consumed in ClearView, so the reordered list is saved once per
    /// finished drag.
    /// </summary>
    private bool _isDragging;
    private readonly Context _context;
    private readonly SlidingUpPanelLayout _slidingUpPanel;
    private readonly adpOrder _adpOrder;

    public OrderCallbackEvents(Context context, SlidingUpPanelLayout slidingUpPanel, adpOrder adpOrder)
    {
        _context = context;
        _slidingUpPanel = slidingUpPanel;
        _adpOrder = adpOrder;
    }

    public override bool IsLongPressDragEnabled => true;
    public override bool IsItemViewSwipeEnabled => base.IsItemViewSwipeEnabled;

    /// <summary>
    /// ItemTouchHelper reads the threshold as a fraction of the row width, so the fixed 400 px is
    /// converted to that fraction. An 800 px row gives 0.5; rows narrower than 400 px, or of zero
    /// width (infinity), are clamped to 1, the full width.
    /// </summary>
    public override float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder)
    {
        float swipeThreshold = 400f;
        float itemWidth = viewHolder.ItemView.Width;
        return Math.Min(swipeThreshold / itemWidth, 1f);
    }

    public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
    {
        base.OnSelectedChanged(viewHolder, actionState);

        // Panel touch is off while a row is dragged or swiped and comes back on at idle. Only a
        // drag sets _isDragging and enlarges the row by 1 %, which ClearView resets.
        if (actionState == ItemTouchHelper.ActionStateDrag)
        {
            _isDragging = true;

            _slidingUpPanel.TouchEnabled = false;

            viewHolder.ItemView.ScaleX = 1.01f;
            viewHolder.ItemView.ScaleY = 1.01f;
        }
        else if (actionState == ItemTouchHelper.ActionStateSwipe)
        {
            _slidingUpPanel.TouchEnabled = false;
        }
        else if (actionState == ItemTouchHelper.ActionStateIdle)
        {
            _slidingUpPanel.TouchEnabled = true;
        }
    }

    public override int GetMovementFlags(RecyclerView? p0, RecyclerView.ViewHolder p1)
    {
        // Group rows never move, and no row moves unless the panel's parallax offset is exactly
        // -1000. Returning 0 disables both drag and swipe for that row.
        if (_adpOrder.IsGroupRow(p1.BindingAdapterPosition) || _slidingUpPanel.CurrentParallaxOffset != -1000)
            return 0;

        // Rows drag only vertically but swipe both ways; OnSwiped uses the direction to choose the
        // action.
        var dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
        var swipeFlags = ItemTouchHelper.Left | ItemTouchHelper.Right;

        return MakeMovementFlags(dragFlags, swipeFlags);
    }

    public override bool OnMove(RecyclerView? p0, RecyclerView.ViewHolder p1, RecyclerView.ViewHolder p2)
    {
        // The adapter does the reorder. Returning true tells ItemTouchHelper the move took place,
        // so it keeps sending moves as the row passes others. The database is written only later,
        // in ClearView.
        _adpOrder.OnItemMove(p1.BindingAdapterPosition, p2.BindingAdapterPosition);

        return true;
    }

    public override void OnSwiped(RecyclerView.ViewHolder p0, int p1)
    {
        // The context must be an InventoryActivity or else the aliased Activities_Optimized
        // CategoryActivity, because both casts are dereferenced with the null-forgiving operator.
        if (p1 == ItemTouchHelper.Right)
        {
            if (_context is InventoryActivity)
                (_context as InventoryActivity)!.adpOrder_OnItemDismiss(p0.BindingAdapterPosition);
            else
                (_context as CategoryActivity)!.adpOrder_OnItemDismiss(p0.BindingAdapterPosition);
        }
        else
        {
            // 1. Animate back to original position
            p0.ItemView.Animate()
                .TranslationX(0)
                .SetDuration(100)
                .WithEndAction(new Java.Lang.Runnable(() =>
                {
                    // Runs after the 100 ms spring-back, so the row is in place again before the
                    // activity's long-click handler receives its position and the whole list is
                    // rebound.
                    if (_context is InventoryActivity)
                        (_context as InventoryActivity)!.adpOrder_ItemLongClick(p0.BindingAdapterPosition);
                    else
                        (_context as CategoryActivity)!.adpOrder_ItemLongClick(p0.BindingAdapterPosition);

                    // 2. Notify adapter last
                    _adpOrder.NotifyDataSetChanged();
                }))
                .Start();
        }
    }

    public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder? viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
    {
        // The base class translates the row by swipeX. Only left swipes change it, stopping the
        // row at -400 px, while ApplySendSwipe still gets the raw dX. For example, dX = -550 moves
        // the row 400 px but paints the background 550 px wide.
        var swipeX = dX;

        if (actionState == ItemTouchHelper.ActionStateSwipe)
        {
            // Vibration trigger
            if (Math.Abs(dX) > 200 && !_vibrate)
            {
                _vibrate = true;
                
                VibrationHelper.Vibrate();
            }
            // Reset vibration flag when swipe goes back
            else if (Math.Abs(dX) < 50 && _vibrate)
            {
                _vibrate = false;
            }

            // A dX of exactly 0 falls to the send branch, which draws a zero-width background but
            // still draws the icon and label.
            if (dX > 0) // Right Swipe
            {
                ApplyDeleteSwipe(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
            }
            else // Left Swipe
            {
                swipeX = Math.Max(dX, -400f);

                ApplySendSwipe(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
            }
        }

        // Runs for every action state, so drags and idle rows get the unmodified base translation.
        base.OnChildDraw(c, recyclerView, viewHolder, swipeX, dY, actionState, isCurrentlyActive);
    }

    public override void ClearView(RecyclerView? recyclerView, RecyclerView.ViewHolder viewHolder)
    {
        base.ClearView(recyclerView, viewHolder);

        // Resets the drag enlargement and any alpha change. RecyclerView reuses item views, and a
        // reused view would keep these properties.
        viewHolder.ItemView.ScaleX = 1f;
        viewHolder.ItemView.ScaleY = 1f;
        viewHolder.ItemView.Alpha = 1f;

        // A finished drag sends every item from adpOrder.UpdateAllItems to UpdateAllAsync in one
        // call. The task is not awaited, so ClearView returns before the write completes.
        if (_isDragging)
        {
            _isDragging = false;

            #pragma warning disable CS4014
            DatabaseHelper.dbAsync().UpdateAllAsync(_adpOrder.UpdateAllItems());
        }
    }

    /// <summary>
    /// Paints the right-swipe background from the row's left edge to canvas x = dX. The delete icon
    /// is half the row height, set a quarter-height margin from the left and centred vertically,
    /// with the label half a margin after it. For a row from 0 to 120 px: margin 30, icon
    /// (30,30)-(90,90), text x = 105, baseline y = 30 + 30 + 40/3 ≈ 73.3.
    /// </summary>
    public void ApplyDeleteSwipe(
        Android.Graphics.Canvas c,
        RecyclerView? recyclerView,
        RecyclerView.ViewHolder? viewHolder,
        float dX,
        float dY,
        int actionState,
        bool isCurrentlyActive)
    {
        var context = recyclerView!.Context;

        // Recycle Bin
        var itemView = viewHolder!.ItemView;
        int itemHeight = itemView.Bottom - itemView.Top;
        int iconMargin = itemHeight / 4;

        var bgPaint = new Paint
        {
            Color = Color.ParseColor("#D32F2F")
        };

        c.DrawRect(
            new RectF(itemView.Left, itemView.Top, dX, itemView.Bottom),
            bgPaint);

        var drawable = ContextCompat.GetDrawable(context, Resource.Drawable.icons8_delete_utility)!;
        int iconSize = itemHeight / 2;

        int left = itemView.Left + iconMargin;
        int top = itemView.Top + (itemHeight - iconSize) / 2;
        int right = left + iconSize;
        int bottom = top + iconSize;

        drawable.SetBounds(left, top, right, bottom);
        drawable.Draw(c);

        using (Paint textPaint = new Paint())
        {
            textPaint.Color = Color.White;
            textPaint.TextSize = 40f;
            textPaint.AntiAlias = true;
            textPaint.TextAlign = Paint.Align.Left;

            float textX = right + (iconMargin / 2);
            float textY = top + iconSize / 2 + textPaint.TextSize / 3;

            c.DrawText(context.GetString(Resource.String.ID_DELETE)!, textX, textY, textPaint);
        }

        drawable.Dispose();
        bgPaint.Dispose();
    }

    /// <summary>
    /// Mirror image of the delete drawing for left swipes. Because dX is negative, the background
    /// runs from Right + dX to Right, and the right-aligned label ends half a margin left of the
    /// icon. For a 120 px row and dX = -300, the background spans Right-300 to Right, the icon
    /// Right-90 to Right-30, and the label ends at Right-105.
    /// </summary>
    public void ApplySendSwipe(
        Android.Graphics.Canvas c,
        RecyclerView? recyclerView,
        RecyclerView.ViewHolder? viewHolder,
        float dX,
        float dY,
        int actionState,
        bool isCurrentlyActive)
    {
        var context = recyclerView!.Context;
        var itemView = viewHolder!.ItemView;

        int itemHeight = itemView.Bottom - itemView.Top;
        int iconMargin = itemHeight / 4;

        using var bgPaint = new Paint
        {
            Color = Color.ParseColor("#248241")
        };

        c.DrawRect(
            new RectF(itemView.Right + dX, itemView.Top, itemView.Right, itemView.Bottom),
            bgPaint);

        using var drawable = ContextCompat.GetDrawable(context, Resource.Drawable.icons8_share)!;

        int iconSize = itemHeight / 2;

        int right = itemView.Right - iconMargin;
        int left = right - iconSize;
        int top = itemView.Top + (itemHeight - iconSize) / 2;
        int bottom = top + iconSize;

        drawable.SetBounds(left, top, right, bottom);
        drawable.Draw(c);

        using Paint textPaint = new Paint();

        textPaint.Color = Color.White;
        textPaint.TextSize = 40f;
        textPaint.AntiAlias = true;
        textPaint.TextAlign = Paint.Align.Right; // text shows to the left of icon

        float textX = left - (iconMargin / 2);
        float textY = top + iconSize / 2 + textPaint.TextSize / 3;

        c.DrawText(context.GetString(Resource.String.ID_SEND)!, textX, textY, textPaint);
    }

    /// <summary>
    /// Delete drawing that fades in with distance. swipeRatio is |dX| over the list width, capped
    /// at 1, and it sets the background blend, the icon size and the icon and label alpha. With
    /// width 1000, dX = 250 and a 120 px row: ratio 0.25, icon (int)(60 × 0.625) = 37 px, alpha
    /// (int)63.75 = 63.
    /// </summary>
    public void ApplyAdvanceSwipeEffect(
        Android.Graphics.Canvas c,
        RecyclerView? recyclerView,
        RecyclerView.ViewHolder? viewHolder,
        float dX,
        float dY,
        int actionState,
        bool isCurrentlyActive)
    {
        var context = recyclerView!.Context;
        var itemView = viewHolder!.ItemView;

        int itemHeight = itemView.Bottom - itemView.Top;
        int iconMargin = itemHeight / 4;

        // Calculate swipe ratio (1 = fully swiped)
        float swipeRatio = Math.Min(Math.Abs(dX) / recyclerView.Width, 1f);

        // Dynamic background color based on swipe
        int normalColor = Color.ParseColor("#c75b5b");
        int deleteColor = Color.ParseColor("#D32F2F");

        int bgColor = BlendColors(normalColor, deleteColor, swipeRatio);

        using var bgPaint = new Paint { Color = new Color(bgColor) };

        var rect = new RectF(itemView.Left, itemView.Top, dX, itemView.Bottom);

        c.DrawRect(rect, bgPaint);

        using var drawable = ContextCompat.GetDrawable(context, Resource.Drawable.icons8_delete_utility)!;

        // Icon zoom based on swipe distance
        int iconSize = (int)(itemHeight / 2 * (0.5f + 0.5f * swipeRatio)); // scales 50%-100%

        int left = itemView.Left + iconMargin;
        int top = itemView.Top + (itemHeight - iconSize) / 2;
        int right = left + iconSize;
        int bottom = top + iconSize;

        drawable.SetAlpha((int)(255 * swipeRatio));
        drawable.Bounds = new Android.Graphics.Rect(left, top, right, bottom);
        drawable.Draw(c);

        // Text setup
        using Paint textPaint = new Paint();

        textPaint.Color = Color.White;
        textPaint.TextSize = 40f;
        textPaint.AntiAlias = true;
        textPaint.TextAlign = Paint.Align.Left;
        textPaint.Alpha = (int)(255 * swipeRatio);

        float textX = right + iconMargin / 2f;
        float textY = top + iconSize / 2f + textPaint.TextSize / 3f;

        c.DrawText(context.GetString(Resource.String.ID_DELETE)!, textX, textY, textPaint);
    }

    /// <summary>
    /// A linear mix per channel: ratio 0 gives color1 and ratio 1 gives color2, and the int cast
    /// truncates fractions. Color.Rgb returns an opaque color, so any input alpha is dropped. For
    /// example, a channel going from 200 to 100 at ratio 0.25 gives 200 × 0.75 + 100 × 0.25 = 175.
    /// </summary>
    private int BlendColors(int color1, int color2, float ratio)
    {
        float inverseRatio = 1 - ratio;
        int r = (int)(Color.GetRedComponent(color1) * inverseRatio + Color.GetRedComponent(color2) * ratio);
        int g = (int)(Color.GetGreenComponent(color1) * inverseRatio + Color.GetGreenComponent(color2) * ratio);
        int b = (int)(Color.GetBlueComponent(color1) * inverseRatio + Color.GetBlueComponent(color2) * ratio);
        return Color.Rgb(r, g, b);
    }
}
