/*
 * Shows a list of extras that mixes group header rows and selectable extra rows, using the model's
 * IsGroupRow value as the view type. OnCreateViewHolder picks the header or extra layout from that
 * type and from the cells-per-line setting. OnBindViewHolder fills headers directly and hands
 * extra rows to RefreshCurrentRow, which sets the name, price, background, check marks and
 * strike-through. View holders report taps through plain callbacks, which the adapter raises again
 * as its public events with itself as sender. The item list is shared with the caller and refilled
 * in place by updateExtrasItems.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using PelvaNo.Activities;
using PelvaNo.Models;
using Color = Android.Graphics.Color;
using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;

namespace PelvaNo.Adapter
{
    public class adpExtras : RecyclerView.Adapter
    {
        /// <summary>
        /// MainList
        /// </summary>
        private readonly List<PdaExtrasModel> _mItems;

        private readonly List<PdaExtrasModel> _mCollapsedItems;

        public event EventHandler<adpExtrasPreviewClickEventArgs> ItemClick;
        public event EventHandler<adpExtrasPreviewClickEventArgs> ItemLongClick;
        public event EventHandler<adpExtrasPreviewClickEventArgs> ItemCheckBoxClick;

        /// <summary>
        /// Activity used to resolve colour state lists and drawables when rows are styled.
        /// </summary>
        private readonly ExtrasActivity _context;
        /// <summary>
        /// A value of 1 selects the single-column item_extras layout. Any other value selects
        /// item_extras2, indents names, and lets _showPrice and _cellHeight apply.
        /// </summary>
        private readonly int _cellsPerLine;
        private readonly int _cellHeight;
        private readonly bool _showPrice;

        public adpExtras(List<PdaExtrasModel> mItems, List<PdaExtrasModel> mCollapsedItems, ExtrasActivity context, int cellsPerLine, int cellHeight, bool showPrice)
        {
            _mItems = mItems;
            _mCollapsedItems = mCollapsedItems;
            _context = context;
            _cellsPerLine = cellsPerLine;
            _cellHeight = cellHeight;
            _showPrice = showPrice;
        }

        /// <summary>
        /// A value of 1 marks a group header row; OnCreateViewHolder treats any other value as an
        /// extra row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return _mItems[position].IsGroupRow;
        }

        /// <summary>
        /// Copies newItems into the adapter's own list instead of keeping the reference, then
        /// redraws every row. Passing the adapter's own list leaves it empty, because it is cleared
        /// before the copy.
        /// </summary>
        public void updateExtrasItems(List<PdaExtrasModel> newItems)
        {
            _mItems.Clear();
            _mItems.AddRange(newItems);

            NotifyDataSetChanged();
        }

        public event EventHandler<adpExtrasPreviewParentClickEventArgs> ItemParentClick;

        /// <summary>
        /// Styles one extra row from its model. Checked 1 shows green and Checked 2 shows coral,
        /// both with white text. Any other value falls to the default branch, where an included
        /// item with Checked 0 also shows green. All other rows use the item's own colour, or else
        /// the bg_alt/bg backgrounds, with the inverted text colour selector.
        /// </summary>
        private void RefreshCurrentRow(adpExtrasPreviewViewHolder holder, PdaExtrasModel item, int extrasCellsPerLine)
        {
            // Low stock is shown after the name: Stock 5 on "Cheese" gives "Cheese (5)", while a
            // Stock of 0 or of 50 and above shows the bare name.
            var itemName = item.Stock > 0 && item.Stock < 50 ? $"{item.ExtrasName} ({item.Stock})" : item.ExtrasName;
            // Multi-column cells prefix the name with five spaces; single-column rows show it
            // unchanged.
            holder.txtExtrasName.Text = extrasCellsPerLine == 1 ? itemName : $"     {itemName}";
            // The price shown is the line total: Quantity 2 at ExtrasPrice 1.5 shows 3.00, with
            // the separators of the current culture.
            holder.txtExtrasPrice.Text = $"{item.Quantity * item.ExtrasPrice:n2}";

            switch (item.Checked)
            {
                case 1:
                    holder.extrasLayout.SetBackgroundColor(Color.MediumSeaGreen);
                    holder.txtExtrasName.SetTextColor(Color.White);
                    holder.txtExtrasPrice.SetTextColor(Color.White);
                    break;
                case 2:
                    holder.extrasLayout.SetBackgroundColor(Color.LightCoral);
                    holder.txtExtrasName.SetTextColor(Color.White);
                    holder.txtExtrasPrice.SetTextColor(Color.White);
                    break;
                default:
                    {
                        if (item.Checked == 0 && item.IsIncluded == true)
                        {
                            holder.extrasLayout.SetBackgroundColor(Color.MediumSeaGreen);
                            holder.txtExtrasName.SetTextColor(Color.White);
                            holder.txtExtrasPrice.SetTextColor(Color.White);
                        }
                        else
                        {
                            if (item.Color != 0)
                            {
                                SetColor(holder.extrasLayout, item.Color);
                            }
                            else if (extrasCellsPerLine == 1 && holder.BindingAdapterPosition % 2 != 0)
                            {
                                holder.extrasLayout.SetBackgroundResource(Resource.Drawable.bg_alt);
                            }
                            else
                                holder.extrasLayout.SetBackgroundResource(Resource.Drawable.bg);

                            holder.txtExtrasName.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(_context, Resource.Color.inverted_text_color_selector));
                            holder.txtExtrasPrice.SetTextColor(AndroidX.Core.Content.ContextCompat.GetColorStateList(_context, Resource.Color.inverted_text_color_selector));
                        }
                        break;
                    }
            }

            // Any positive Checked value ticks the control, including the coral state 2. An
            // included item left at Checked 0 is ticked too.
            var isChecked = item.Checked > 0 || (item.Checked == 0 && item.IsIncluded == true);

            holder.chxExtras.Checked = isChecked;
            holder.rbExtras.Checked = isChecked;

            // Single-choice extras show a radio button and multiple-choice extras show a checkbox.
            // Only one of the two is visible, though both carry the same checked state.
            if (!item.MultipleSelection)
            {
                holder.rbExtras.Visibility = ViewStates.Visible;
                holder.chxExtras.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.chxExtras.Visibility = ViewStates.Visible;
                holder.rbExtras.Visibility = ViewStates.Gone;
            }

            // Stock of zero or below strikes out both name and price. Only the strike-through flag
            // is set or cleared; the text views' other flags stay.
            if (item.Stock <= 0)
                holder.txtExtrasName.PaintFlags = holder.txtExtrasPrice.PaintFlags |= PaintFlags.StrikeThruText;
            else
                holder.txtExtrasName.PaintFlags = holder.txtExtrasPrice.PaintFlags &= ~PaintFlags.StrikeThruText;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Header rows use one layout whatever the column count.
            if (viewType == 1)
            {
                return new adpExtrasPreviewParentViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_extras_main_group, parent, false), OnParentClick);
            }
            else
            {
                var itemCellType = _cellsPerLine == 1
                ? Resource.Layout.item_extras
                : Resource.Layout.item_extras2;

                var vh = new adpExtrasPreviewViewHolder(LayoutInflater.From(parent.Context).Inflate(itemCellType, parent, false), OnClick, OnLongClick, OnCheckBoxClick);

                // Price visibility and the name's line count are set only for the multi-column
                // layout; _cellHeight is used as a number of text lines.
                if (_cellsPerLine > 1)
                {
                    vh.txtExtrasPrice.Visibility = _showPrice ? ViewStates.Visible : ViewStates.Gone;
                    vh.txtExtrasName.SetLines(_cellHeight);
                }

                return vh;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var itemInventory = _mItems[position];

            // The holder type, fixed by the view type when the holder was created, decides how the
            // row is filled.
            if (viewHolder is adpExtrasPreviewParentViewHolder ph)
            {
                ph.txtRequiredField.Visibility = itemInventory.RequiredField ? ViewStates.Visible : ViewStates.Gone;
                ph.txtGroupRow.Text = itemInventory.MainGroupItemName;
            }
            else if (viewHolder is adpExtrasPreviewViewHolder h)
            {
                RefreshCurrentRow(h, itemInventory, _cellsPerLine);
            }
        }


        /// <summary>
        /// Gives the row a background that shows the item's colour normally and the
        /// inverted_text_color resource while pressed. The pressed state goes first because a
        /// StateListDrawable uses the first state set that matches, and the empty set matches every
        /// state.
        /// </summary>
        private void SetColor(ConstraintLayout layout, int color)
        {
            using (StateListDrawable stateDrawable = new StateListDrawable())
            {
                using (ColorDrawable colorDrawable = new ColorDrawable(new Color(color)))
                {
                    stateDrawable.AddState(new[] { Android.Resource.Attribute.StatePressed }, ContextCompat.GetDrawable(_context, Resource.Color.inverted_text_color));
                    stateDrawable.AddState(Array.Empty<int>(), colorDrawable);

                    layout.Background = stateDrawable;
                }
            }
        }

        /// <summary>
        /// Each handler forwards a holder's callback to the matching public event; with no
        /// subscribers, the tap does nothing.
        /// </summary>
        private void OnClick(adpExtrasPreviewClickEventArgs args) => ItemClick?.Invoke(this, args);
        private void OnLongClick(adpExtrasPreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);
        private void OnCheckBoxClick(adpExtrasPreviewClickEventArgs args) => ItemCheckBoxClick?.Invoke(this, args);
        private void OnParentClick(adpExtrasPreviewParentClickEventArgs args) => ItemParentClick?.Invoke(this, args);
        public override int ItemCount => _mItems.Count;
    }

    /// <summary>
    /// Holds the views of one extra row and reports body taps, long presses, and checkbox or radio
    /// taps through the callbacks the adapter supplies.
    /// </summary>
    public class adpExtrasPreviewViewHolder : RecyclerView.ViewHolder
    {
        public AppCompatTextView txtExtrasName;
        public AppCompatTextView txtExtrasPrice;
        public AppCompatCheckBox chxExtras;
        public AppCompatRadioButton rbExtras;
        public CardView cardview;
        public ConstraintLayout extrasLayout;

        public adpExtrasPreviewViewHolder(View itemView, Action<adpExtrasPreviewClickEventArgs> clickListener, Action<adpExtrasPreviewClickEventArgs> longClickListener, Action<adpExtrasPreviewClickEventArgs> checkBoxClickListener) : base(itemView)
        {
            txtExtrasName = itemView.FindViewById<AppCompatTextView>(Resource.Id.txtExtrasName);
            txtExtrasPrice = itemView.FindViewById<AppCompatTextView>(Resource.Id.txtExtrasPrice);
            chxExtras = itemView.FindViewById<AppCompatCheckBox>(Resource.Id.chxExtras);
            rbExtras = itemView.FindViewById<AppCompatRadioButton>(Resource.Id.rbExtras);

            cardview = itemView.FindViewById<CardView>(Resource.Id.mainViewGroup);
            extrasLayout = itemView.FindViewById<ConstraintLayout>(Resource.Id.mainlayout);

            extrasLayout.Click += (sender, e) => clickListener(new adpExtrasPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });
            extrasLayout.LongClick += (sender, e) => longClickListener(new adpExtrasPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });

            // The checkbox and radio button share one callback, so the event arguments alone do
            // not tell which control was tapped.
            chxExtras.Click += (sender, e) => checkBoxClickListener(new adpExtrasPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });
            rbExtras.Click += (sender, e) => checkBoxClickListener(new adpExtrasPreviewClickEventArgs { View = itemView, Position = BindingAdapterPosition });
        }
    }

    public class adpExtrasPreviewClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// Header row holder; a tap anywhere on the row passes the arrow image view along with the
    /// position.
    /// </summary>
    public class adpExtrasPreviewParentViewHolder : ViewHolder
    {
        public AppCompatTextView txtGroupRow;
        public AppCompatTextView txtRequiredField;
        public AppCompatImageView imageViewArrow;

        public adpExtrasPreviewParentViewHolder(View itemView, Action<adpExtrasPreviewParentClickEventArgs> clickListener) : base(itemView)
        {
            txtGroupRow = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtGroupRow);
            txtRequiredField = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtRequiredField);
            imageViewArrow = ItemView.FindViewById<AppCompatImageView>(Resource.Id.imageViewArrow);

            ItemView.Click += (sender, e) => clickListener(new adpExtrasPreviewParentClickEventArgs { ImageViewArrow = imageViewArrow, View = itemView, Position = BindingAdapterPosition });
        }
    }

    public class adpExtrasPreviewParentClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
        public AppCompatImageView ImageViewArrow{ get; set; }
    }
}
