/*
 * Handles the three gestures on a basket row: tap, long press and swipe dismissal. Each handler
 * takes the item at the given position in the shared basket list, writes the change through
 * DatabaseHelper.db() and notifies the adapter for that position. It then asks the host activity
 * to recompute its basket summary, treating the context as InventoryActivity when it is one and
 * otherwise casting it to CategoryActivity. Tap opens a quantity dialog, long press opens a
 * situation selector, and both removal paths keep the empty-state label and the panel in step with
 * the list count.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using SOThree.SlidingUpPanelLib;
using PelvaNo.Activities;
using PelvaNo.Adapter;
using PelvaNo.Helpers;
using PelvaNo.Models;

namespace PelvaNo.Classes
{
    public class OrderAdapterEvents
    {
        /// <summary>
        /// Opens a quantity dialog preset to the item's current quantity (IntegerQuantity flag).
        /// The three handlers follow the button texts in this order: store the entered quantity,
        /// remove the row, and open the extras editor.
        /// </summary>
        public static void OnItemClick(Context context, int position, List<OrderContentModel> mItemsBasket, adpOrder adapterBasket, SlidingUpPanelLayout slidingUpPanel, AppCompatTextView txtRecyclerViewEmpty)
        {
            // The delegates below close over this item and the position, so they act on the row
            // that was tapped when the dialog opened.
            var item = mItemsBasket[position];

            QuestionDialogHelper.Show(context, context.GetString(Resource.String.setquantityquestion), "",
                    context.GetString(Resource.String.confirm), context.GetString(Resource.String.cancel), context.GetString(Resource.String.directremoffromthebasket), new EventHandler<DialogClickEventArgs>(
                        delegate
                        {
                            // The entered value is read back from the static
                            // QuestionDialogHelper.MainValue, not from the event arguments.
                            var quantity = Convert.ToDecimal(QuestionDialogHelper.MainValue);

                            // Zero or negative input is clamped to 1. For example, 0 or -2 becomes
                            // 1, while 3 stays 3.
                            item.Quantity = quantity <= 0 ? 1 : quantity;

                            // The updated row is written to the database before the adapter
                            // rebinds that position.
                            DatabaseHelper.db().Update(item);

                            adapterBasket.NotifyItemChanged(position);

                            if(context is InventoryActivity)
                            {
                                (context as InventoryActivity).BasketSummary();
                            }
                            else
                            {
                                (context as CategoryActivity).BasketSummary();
                            }
                        }
                    ), new EventHandler<DialogClickEventArgs>(
                        delegate
                        {
                            // Removal goes database, then list, then adapter. NotifyItemRemoved
                            // must come after the list removal so the adapter's count matches the
                            // list it reads.
                            DatabaseHelper.db().Delete(item);

                            mItemsBasket.Remove(item);

                            adapterBasket.NotifyItemRemoved(position);

                            if (context is InventoryActivity)
                            {
                                (context as InventoryActivity).BasketSummary();
                            }
                            else
                            {
                                (context as CategoryActivity).BasketSummary();
                            }

                            // An empty basket collapses the panel and shows the empty label.
                            // Otherwise the label is made Invisible, which still keeps its layout
                            // space.
                            if (mItemsBasket.Count == 0)
                            {
                                slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);

                                txtRecyclerViewEmpty.Visibility = Android.Views.ViewStates.Visible;
                            }
                            else
                            {
                                txtRecyclerViewEmpty.Visibility = Android.Views.ViewStates.Invisible;
                            }
                        }
                    ), new EventHandler<DialogClickEventArgs>(
                        delegate
                        {
                            // Opens ExtrasActivity in edit mode for this line, passing everything
                            // it needs to rebuild the item.
                            var intent = new Intent(context, typeof(ExtrasActivity));
                            intent.PutExtra("mInventoryItemID", item.InventoryItemID);
                            intent.PutExtra("mInventoryItemName", item.Name);
                            // Decimal prices are converted to double before being put in the
                            // Intent extras.
                            intent.PutExtra("mRetailPrice", (double)item.RealPrice);
                            intent.PutExtra("mMainGroupItemID", item.MainGroupItemID);
                            intent.PutExtra("mVatValue", (double)item.VatValue);
                            intent.PutExtra("mID", item.id); // update islemi icin gerekli

                            intent.PutExtra("mExtraItemsNames", item.ExtraItemsNames);

                            // Marks the launch as an edit of an existing basket line rather than a
                            // new one.
                            intent.PutExtra("mExtraUpdate", true);
                            intent.PutExtra("mQuantity",(double)item.Quantity);
                            intent.PutExtra("mComments", item.Comments);

                            if (context is InventoryActivity)
                            {
                                Android.App.Activity act = context as InventoryActivity;
                                // Started for result with request code 1, so the reply returns to
                                // the host activity's result callback.
                                act.StartActivityForResult(intent, 1);
                                act.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.stay);
                            }
                            else
                            {
                                Android.App.Activity act = context as CategoryActivity;
                                act.StartActivityForResult(intent, 1);
                                act.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.stay);
                            }
                        }
                    ), DialogFlag.IntegerQuantity, item.Quantity, null, true);
        }

        /// <summary>
        /// Does nothing, not even vibrate, unless the panel's CurrentParallaxOffset is exactly
        /// -1000.
        /// </summary>
        public static void OnItemLongClick(Context context, int position, List<OrderContentModel> mItemsBasket, adpOrder adapterBasket, SlidingUpPanelLayout slidingUpPanel)
        {
            if(slidingUpPanel.CurrentParallaxOffset != -1000)
            {
                return;
            }

            VibrationHelper.Vibrate();

            // The order of these four labels matters, because the confirm handler maps the
            // selected index 0 to 3 onto situations.
            string[] values = new string[]
            {
                context.GetString(Resource.String.ikram),
                context.GetString(Resource.String.transferred),
                context.GetString(Resource.String.ödendi),
                context.GetString(Resource.String.complements),
            };

            var item = mItemsBasket[position];

            // Preselects the current state: Situation 3 gives index 1 and Situation 4 gives index
            // 2. Any other situation gives 3 if IsPaid is set and 0 if not. For example, Situation
            // 0 with IsPaid true preselects index 3.
            int selectedIndex = 0;
            switch (item.Situation)
            {
                case 3:
                    selectedIndex = 1;
                    break;
                case 4:
                    selectedIndex = 2;
                    break;
                default:
                    if (item.IsPaid)
                    {
                        selectedIndex = 3;
                    }
                    else
                    {
                        selectedIndex = 0;
                    }
                    break;
            }

            // Uses a SelectSituation dialog with only a confirm handler; the other two handler
            // slots are null.
            QuestionDialogHelper.Show(context, context.GetString(Resource.String.encoding), "",
                context.GetString(Resource.String.confirm), context.GetString(Resource.String.iptal), null, new EventHandler<DialogClickEventArgs>(
                    delegate
                    {
                        // MainValue holds the chosen index here, not a quantity.
                        var option = Convert.ToDecimal(QuestionDialogHelper.MainValue);
                        switch (option)
                        {
                            // Option 0 restores the full price and clears the discount. For
                            // example, RealPrice 10 and ExtrasPrice 2.5 set both Price and
                            // DiscountPrice to 12.5.
                            case 0:
                                item.Situation = 0;
                                item.Price = item.RealPrice + item.ExtrasPrice;
                                item.DiscountPrice = item.RealPrice + item.ExtrasPrice;
                                item.DiscountValue = 0;
                                item.IsPaid = false;

                                DatabaseHelper.db().Update(item);
                                break;
                            case 1:
                            case 2:
                                // Situation 3 (option 1) and 4 (option 2) zero both prices so the
                                // line adds nothing to the basket total.
                                item.Situation = option == 1 ? 3 : 4;
                                item.Price = 0;
                                item.DiscountPrice = 0;
                                item.DiscountValue = 0;
                                item.IsPaid = false;

                                DatabaseHelper.db().Update(item);
                                break;
                            // Uses the same prices as option 0, but marks the line as paid.
                            case 3: // Komplement 
                                item.Situation = 0;
                                item.Price = item.RealPrice + item.ExtrasPrice;
                                item.DiscountPrice = item.RealPrice + item.ExtrasPrice;
                                item.DiscountValue = 0;
                                item.IsPaid = true;

                                DatabaseHelper.db().Update(item);
                                break;
                            // Any other value changes nothing, yet the row and the summary below
                            // are still refreshed.
                            default:
                                break;
                        }

                        adapterBasket.NotifyItemChanged(position);

                        if (context is InventoryActivity)
                        {
                            (context as InventoryActivity).BasketSummary();
                        }
                        else
                        {
                            (context as CategoryActivity).BasketSummary();
                        }
                    }
                ), null, null, DialogFlag.SelectSituation, selectedIndex, values, true);
        }

        /// <summary>
        /// Swipe path: deletes without asking, following the same steps as the dialog's removal
        /// handler in OnItemClick.
        /// </summary>
        public static void OnItemDismiss(Context context, int position, List<OrderContentModel> mItemsBasket, adpOrder adapterBasket, SlidingUpPanelLayout slidingUpPanel, AppCompatTextView txtRecyclerViewEmpty)
        {
            var item = mItemsBasket[position];

            DatabaseHelper.db().Delete(item);

            mItemsBasket.Remove(item);

            adapterBasket.NotifyItemRemoved(position);

            if (context is InventoryActivity)
            {
                (context as InventoryActivity).BasketSummary();
            }
            else
            {
                (context as CategoryActivity).BasketSummary();
            }

            if (mItemsBasket.Count == 0)
            {
                slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);

                txtRecyclerViewEmpty.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                txtRecyclerViewEmpty.Visibility = Android.Views.ViewStates.Invisible;
            }
        }
    }
}
