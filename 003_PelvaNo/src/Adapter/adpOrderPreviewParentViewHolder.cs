/*
 * Two holder types share one layout and one text view. Their only difference is the type itself,
 * which OnBindViewHolder uses to write a family label into one and a serving-order label into the
 * other.
 */
using AndroidX.AppCompat.Widget;
using Android.Views;

namespace PelvaNo.Adapter
{
    public class adpOrderPreviewParentViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public AppCompatTextView txtGroupRow;

        public adpOrderPreviewParentViewHolder(View itemView) : base(itemView)
        {
            //declara as views que existem no recyclerview
            txtGroupRow = ItemView.FindViewById<AppCompatTextView>(Resource.Id.pOrderPreviewParent);
        }
    }

    public class adpOrderPreviewParentViewHolder2 : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public AppCompatTextView txtGroupRow;

        public adpOrderPreviewParentViewHolder2(View itemView) : base(itemView)
        {
            //declara as views que existem no recyclerview
            txtGroupRow = ItemView.FindViewById<AppCompatTextView>(Resource.Id.pOrderPreviewParent);
        }
    }
}
