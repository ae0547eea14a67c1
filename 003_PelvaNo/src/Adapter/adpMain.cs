using System;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;

namespace PelvaNo.Adapter
{
    //classe para configurar um RecyclerView.Adapter
    public class adpMain : RecyclerView.Adapter
    {
        //lista que contém os itens que serão colocados no RecyclerView
        private readonly string[] _items;

        //constructor padrão
        public adpMain(string[] data)
        {
            // The array is kept by reference, not copied, so later changes to its elements show on
            // the next bind, but the count is fixed at construction.
            _items = data;
        }

        //metodo usado para especificar o formato da view do item
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int itemLayout = Resource.Layout.activity_main_preview_items;

            // The long-click handler is passed, but the holder only wires Click, so ItemLongClick
            // is never raised from this list.
            return new adpMainPreviewViewHolder(LayoutInflater.From(parent.Context).Inflate(itemLayout, parent, false), OnClick, OnLongClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            //preenche o layout do item com os dados
            if (viewHolder is adpMainPreviewViewHolder holder)
            {
                // The position comes from RecyclerView and always lies within 0 to ItemCount - 1.
                string item = _items[position];
                holder.txtCharacter.Text = item;
            }
        }

        public override int ItemCount => _items.Length;

        public event EventHandler<adpMainPreviewClickEventArgs> ItemClick;

        public event EventHandler<adpMainPreviewClickEventArgs> ItemLongClick;

        /// <summary>
        /// Both events are null until a listener subscribes, so a tap with no subscriber does
        /// nothing.
        /// </summary>
        void OnClick(adpMainPreviewClickEventArgs args) => ItemClick?.Invoke(this, args);

        void OnLongClick(adpMainPreviewClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }
}
