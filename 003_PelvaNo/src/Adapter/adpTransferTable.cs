/*
 * Shows the tables of one room as small SVG pictures with their names, so the user can pick the
 * table to transfer an order to. Each table's ImageNumber picks its SVG text from the image list,
 * GetTableState recolours that text by the table's Situation, and FFImageLoading renders the
 * result at 50×50 into the row's image view. Taps are reported by row position through ItemClick,
 * for the caller to look up in the table list it passed in.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using FFImageLoading;
using FFImageLoading.Svg.Platform;
using FFImageLoading.Work;
using PelvaNo.Models;

namespace PelvaNo.Adapter
{
    using ViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;
    /// <summary>
    /// Tables of one room as recoloured SVG images, to pick the table an order is transferred to.
    /// </summary>
    public class adpTransferTable : RecyclerView.Adapter
    {
        public event EventHandler<adpTransferTableClickEventArgs> ItemClick;
        private readonly List<TablesMobileModel> _mAllTables;
        private readonly List<PdaTableImagesModel> _tableImages;

        public adpTransferTable(List<TablesMobileModel> mAllTables, List<PdaTableImagesModel> tableImages)
        {
            // ImageNumber on each table indexes into tableImages.
            _mAllTables = mAllTables;
            // Both lists are kept by reference, not copied.
            _tableImages = tableImages;
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new adpTransferTableViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_transfer_table, parent, false), OnClick);
        }

        public override void OnBindViewHolder(ViewHolder viewHolder, int position)
        {
            if (viewHolder is adpTransferTableViewHolder h)
            {
                var item = _mAllTables[position];
                h.txtTableName.Text = item.TableName;
                // ImageNumber is used directly as a list index, so a value outside 0 to Count−1
                // throws ArgumentOutOfRangeException during binding. DataEncodingType.Raw makes
                // the string itself the SVG data rather than a path or encoded data, and the
                // loader fills the view asynchronously after this method returns.
                ImageService.Instance.LoadString(GetTableState(_tableImages[item.ImageNumber].TableImage, item.Situation), DataEncodingType.Raw)
                    .WithCustomDataResolver(new SvgDataResolver(50, 50))
                    .Into(h.imgTableImage);
            }
        }

        public override int ItemCount => _mAllTables.Count;

        /// <summary>
        /// Only the fill "#E6E6E6" is recoloured, as on the floor plan; 0 and unknown states keep it.
        /// </summary>
        private string GetTableState(string svgImage, int state)
        {
            // string.Replace is an ordinal match, so only the exact upper-case "#E6E6E6" is
            // swapped; a lower-case fill stays as it is. For example, state 2 turns every
            // "#E6E6E6" fill in the SVG into "#a4bcd8", and any other state returns the SVG
            // unchanged.
            return state switch
            {
                1 => svgImage.Replace("#E6E6E6", "#f08080"),
                2 => svgImage.Replace("#E6E6E6", "#a4bcd8"),
                3 => svgImage.Replace("#E6E6E6", "#8fbc8f"),
                _ => svgImage,
            };
        }

        /// <summary>
        /// A tap with no subscriber is dropped.
        /// </summary>
        private void OnClick(adpTransferTableClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    public class adpTransferTableViewHolder : ViewHolder
    {
        public AppCompatTextView txtTableName;
        public AppCompatImageView imgTableImage;

        public adpTransferTableViewHolder(View itemView, Action<adpTransferTableClickEventArgs> clickListener) : base(itemView)
        {
            txtTableName = ItemView.FindViewById<AppCompatTextView>(Resource.Id.txtTableName);
            imgTableImage = ItemView.FindViewById<AppCompatImageView>(Resource.Id.imgTableImage);

            // The position is read at tap time and is -1 while the holder is unbound.
            itemView.Click += (sender, e) => clickListener(new adpTransferTableClickEventArgs { Position = BindingAdapterPosition });
        }
    }

    public class adpTransferTableClickEventArgs : EventArgs
    {
        public int Position { get; set; }
    }
}
