/*
 * RecyclerView adapter for the table grid used when moving a table. Each row shows the table name
 * and an SVG image taken by index from tableImages. Before rendering at 50×50 with FFImageLoading,
 * the image is recolored according to the table's Situation. Click and long-click are re-raised as
 * events from the view holder, the same way as in the order preview adapter.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using FFImageLoading;
using FFImageLoading.Svg.Platform;
using Java.Lang;
using PelvaNo.Models;

namespace PelvaNo.Adapter
{
    public class adpTransferTablePreview : RecyclerView.Adapter
    {
        /// <summary>
        /// Both lists are kept by reference, and ItemCount comes from mAllTables alone.
        /// </summary>
        List<MobileTableClass> mAllTables;
        List<PdaTableImagesModel> tableImages;
        public event System.EventHandler<adpTransferTablePreviewClickEventArgs> ItemClick;
        public event System.EventHandler<adpTransferTablePreviewClickEventArgs> ItemLongClick;

        public adpTransferTablePreview(List<MobileTableClass> mAllTables, List<PdaTableImagesModel> tableImages)
        {
            this.mAllTables = mAllTables;
            this.tableImages = tableImages;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int itemLayout = Resource.Layout.items_tables_three_transfer;
            View itemView = LayoutInflater.From(parent.Context)
                .Inflate(itemLayout, parent, attachToRoot:false);

            System.Action<adpTransferTablePreviewClickEventArgs> clickAction = OnClick;
            System.Action<adpTransferTablePreviewClickEventArgs> longClickAction = OnLongClick;
            var vh = new adpTransferTablePreviewViewHolder(itemView, clickAction, longClickAction);

            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            MobileTableClass item = mAllTables[position];
            var myHolder = (adpTransferTablePreviewViewHolder) viewHolder;
            myHolder.txtTableName.Text = item.TableName;
            // ImageNumber is used directly as an index into tableImages, so it must be in range
            // for every table. With DataEncodingType.RAW, the string is treated as the SVG markup
            // itself, not as a path.
            ImageService.Instance.LoadString(GetTableState(tableImages[item.ImageNumber].TableImage, item.Situation), FFImageLoading.Work.DataEncodingType.RAW)
               .WithCustomDataResolver(new SvgDataResolver(50, 50))
               .Into(myHolder.imgTableImage);
        }

        public override int ItemCount => mAllTables.Count;

        /// <summary>
        /// Changes every exact, case-sensitive "#E6E6E6" in the SVG to a color for the state. For
        /// example, state 2 makes it "#a4bcd8". State 0, and any value other than 1–3, returns the
        /// SVG unchanged, as does an SVG that writes that color any other way.
        /// </summary>
        private string GetTableState(string svgImage,int state)
        {
            switch (state)
            {
                case 0: return svgImage;
                case 1: return svgImage.Replace("#E6E6E6", "#f08080");
                case 2: return svgImage.Replace("#E6E6E6", "#a4bcd8");
                case 3: return svgImage.Replace("#E6E6E6", "#8fbc8f");
                default: return svgImage;
            }
        }

        void OnClick(adpTransferTablePreviewClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(adpTransferTablePreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }
}
