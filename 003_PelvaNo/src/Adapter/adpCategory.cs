/*
 * Binds a list of category models to cells built from the Item_Category layout, shown one or two
 * per row. OnCreateViewHolder builds each holder with the private OnClick and OnLongClick relays.
 * Those relays raise ItemClick and ItemLongClick with this adapter as sender. OnBindViewHolder
 * sets each cell's background in one of two ways: from the model's own color through a
 * pressed/default state list, or from drawable selectors. It then sets the name text.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using PelvaNo.Activities_Optimized;
using PelvaNo.Models;

namespace PelvaNo.Adapter
{
    public class adpCategory : RecyclerView.Adapter
    {
        private readonly List<PdaCategoriesModel> _mItems;
        private readonly Context _context;

        /// <summary>
        /// Only the value 1 changes the look; any other value keeps the card's defaults and gives
        /// every uncolored cell the right-hand selector.
        /// </summary>
        private readonly int _cellsPerLine;
        /// <summary>
        /// Although named as a height, this value is passed to SetLines, so it sets the number of
        /// text lines of the category name.
        /// </summary>
        private readonly int _cellHeight;

        public adpCategory(List<PdaCategoriesModel> mItems, Context context, int cellsPerLine, int cellHeight)
        {
            _mItems = mItems;
            _context = context;
            _cellsPerLine = cellsPerLine; // 1 or 2
            _cellHeight = cellHeight;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int mLayoutID = Resource.Layout.Item_Category;

            var view = LayoutInflater.From(parent.Context).Inflate(mLayoutID, parent, false);

            var mAdpPreviewViewHolder = new adpCategoryPreviewViewHolder(view, OnClick, OnLongClick);

            // A single-column list drops the card's corner radius, compat padding and elevation,
            // so rows sit flush as a plain list instead of separate cards.
            if (_cellsPerLine == 1)
            {
                mAdpPreviewViewHolder.cardview.Radius = 0;
                mAdpPreviewViewHolder.cardview.UseCompatPadding = false;
                mAdpPreviewViewHolder.cardview.Elevation = 0;
            }

            return mAdpPreviewViewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpCategoryPreviewViewHolder mPreviewHolder)
            {
                var mItem = _mItems[position];

                //Change Color of ConstraintLayout
                if (mItem.Color != 0)
                {
                    // A nonzero Color overrides the selectors; zero means the model has no color
                    // of its own.
                    SetColor(mPreviewHolder.categoryLayout, mItem.Color);
                }
                else
                {
                    // Without a model color, single-column rows alternate backgrounds: odd
                    // positions (1, 3, 5...) get the left selector and even ones the right. With
                    // two cells per line every cell gets the right selector.
                    if (_cellsPerLine == 1 && (position % 2) != 0)
                    {
                        mPreviewHolder.categoryLayout.SetBackgroundResource(Resource.Drawable.btn_square_left_selector);
                    }
                    else
                    {
                        mPreviewHolder.categoryLayout.SetBackgroundResource(Resource.Drawable.btn_square_right_selector);
                    }
                }

                mPreviewHolder.txtCategoryName.Text = mItem.MainGroupItemName;
                mPreviewHolder.txtCategoryName.SetLines(_cellHeight);
            }
        }

        public override int ItemCount => _mItems.Count;

        public event EventHandler<adpCategoryPreviewClickEventArgs> ItemClick;

        public event EventHandler<adpCategoryPreviewClickEventArgs> ItemLongClick;

        private void SetColor(ConstraintLayout layout, int color)
        {
            // Android checks state list entries in order. The pressed entry shows the OrangeBright
            // resource. The empty state array matches any state, so it must be added last or it
            // would hide the pressed look.
            using var stateListDrawable = new StateListDrawable();

            using var colorDrawable = new ColorDrawable(new Color(color));

            stateListDrawable.AddState(new int[] { Android.Resource.Attribute.StatePressed }, ContextCompat.GetDrawable(_context, Resource.Color.OrangeBright));
            stateListDrawable.AddState(new int[] { /*default state*/ }, colorDrawable);

            layout.Background = stateListDrawable;
        }

        private void OnClick(adpCategoryPreviewClickEventArgs args)
        {
            // The null-conditional invoke drops clicks when nothing has subscribed.
            ItemClick?.Invoke(this, args);
        }

        private void OnLongClick(adpCategoryPreviewClickEventArgs args)
        {
            ItemLongClick?.Invoke(this, args);
        }
    }
}
