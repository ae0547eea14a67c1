/*
 * Static handlers for the order basket list on an InventoryActivity or CategoryActivity. A tap
 * opens a dialog to edit quantity, delete the row or open extras. A long press sets the row's
 * charge situation, and a swipe deletes it. Each change follows the same order: write the
 * OrderContentModel to the local database, update the adapter, then call the host activity's
 * BasketSummary. GetItemsForCart inserts family and serving header rows into the list. SendOrder
 * validates the order, posts it through WebApiHelper and, on success, clears the table's local
 * rows and moves to the next screen.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using SOThree.SlidingUpPanelLib;
using PelvaNo.Activities;
using PelvaNo.Activities_Optimized;
using PelvaNo.Adapter;
using PelvaNo.Helpers;
using PelvaNo.Models;
using PelvaNo.WebApiHelpers;
using CategoryActivity = PelvaNo.Activities_Optimized.CategoryActivity;
using NumpadActivity = PelvaNo.Activities_Optimized.NumpadActivity;
using TablesTopViewActivity = PelvaNo.Activities_Optimized.TablesTopViewActivity;

namespace PelvaNo.Classes
{
    public class OrderEvents
    {
        /// <summary>
        /// context must be an InventoryActivity or a CategoryActivity, because every callback casts
        /// to one of them to refresh the summary.
        /// </summary>
        public static void OnItemClick(Context context, int position, adpOrder adpOrder, SlidingUpPanelLayout slidingUpPanel, AppCompatTextView txtRecyclerViewEmpty)
        {
            // The item is captured once. The local functions and the extras lambda below all work
            // on this object and this position.
            OrderContentModel item = adpOrder.GetItem(position);

            // The dialog opens in integer-quantity mode, seeded with the current quantity. Its
            // three buttons run EditQuantity, DeleteCallback and the extras launcher, in that
            // order.
            QuestionDialogHelper.Show(context, context.GetString(Resource.String.lwQuestionValue), "", context.GetString(Resource.String.lwQuestionYes), context.GetString(Resource.String.lwQuestionToppingAntitheses), context.GetString(Resource.String.lwExtras),
                EditQuantity, DeleteCallback, (s, e) =>
                {
                    var mIntent = new Intent(context, typeof(ExtrasActivity));

                    // The extras screen gets the row's id and mExtraUpdate = true, plus the
                    // current quantity, comments and prices. Decimals are sent as doubles because
                    // Intent extras do not accept decimal.
                    mIntent.PutExtra("mInventoryItemID", item.InventoryItemID);
                    mIntent.PutExtra("mInventoryItemName", item.Name);
                    mIntent.PutExtra("mRetailPrice", (double)item.RealPrice);
                    mIntent.PutExtra("mMainGroupItemID", item.MainGroupItemID);
                    mIntent.PutExtra("mVatValue", (double)item.VatValue);
                    mIntent.PutExtra("mID", item.id);
                    mIntent.PutExtra("mExtraItemsNames", item.ExtraItemsNames);
                    mIntent.PutExtra("mExtraUpdate", true);
                    mIntent.PutExtra("mQuantity", (double)item.Quantity);
                    mIntent.PutExtra("mComments", item.Comments);

                    // The extras screen is started for result with request code 1 from the host
                    // activity, so that host receives the edited row.
                    if (context is InventoryActivity mInventory)
                    {
                        Activity mActivity = mInventory;

                        mActivity.StartActivityForResult(mIntent, 1);
                        mActivity.OverridePendingTransition(Resource.Animation.right_in_right_change_full, Resource.Animation.left_out_right_change_full);
                    }
                    else
                    {
                        Activity mActivity = context as CategoryActivity;

                        mActivity.StartActivityForResult(mIntent, 1);
                        mActivity.OverridePendingTransition(Resource.Animation.right_in_right_change_full, Resource.Animation.left_out_right_change_full);
                    }
                },
                DialogFlag.IntegerQuantity, item.Quantity, null, true);

            async void EditQuantity(object s, DialogClickEventArgs e)
            {
                decimal mValue = Convert.ToDecimal(QuestionDialogHelper.MainValue);

                // Values of zero or below fall back to 1; for example, entering 0 or -2 stores 1,
                // and entering 3 stores 3.
                item.Quantity = mValue <= 0 ? 1 : mValue;

                // The write is awaited before the row is redrawn and the summary is refreshed.
                await DatabaseHelper.dbAsync().UpdateAsync(item);

                adpOrder.NotifyItemChanged(position);

                if (context is InventoryActivity)
                {
                    (context as InventoryActivity).BasketSummary();
                }
                else
                {
                    (context as CategoryActivity).BasketSummary();
                }
            }

            async void DeleteCallback(object s, DialogClickEventArgs e)
            {
                // Family and ServingOrder are read before the row is deleted and are passed to
                // RemoveItem along with the position.
                int mFamily = item.Family;
                int mServingOrder = item.ServingOrder;

                await DatabaseHelper.dbAsync().DeleteAsync(item);

                adpOrder.RemoveItem(position, mFamily, mServingOrder);

                if (context is InventoryActivity)
                {
                    (context as InventoryActivity).BasketSummary();
                }
                else
                {
                    (context as CategoryActivity).BasketSummary();
                }

                // When the last row goes, the basket panel collapses and the empty-list text
                // appears; otherwise that text stays invisible.
                if (adpOrder.ItemCount == 0)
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

        public static void OnItemLongClick(Context context, int position, adpOrder adpOrder, SlidingUpPanelLayout slidingUpPanel)
        {
            // Does nothing unless the panel reports a parallax offset of exactly -1000.
            if (slidingUpPanel.CurrentParallaxOffset != -1000)
            {
                return;
            }

            VibrationHelper.Vibrate();

            string[] mSituationArray = new string[]
            {
                context.GetString(Resource.String.lwOK),
                context.GetString(Resource.String.lwtblSituationZeroReference),
                context.GetString(Resource.String.lwDoNotCharge),
                context.GetString(Resource.String.lwTextValuePaid)
            };

            OrderContentModel mItem = adpOrder.GetItem(position);

            // Maps the stored state to the dialog's preselected option: Situation 3 → 1, Situation
            // 4 → 2, otherwise IsPaid → 3, else 0. The indexes match mSituationArray.
            int mSelected = mItem.Situation == 3 ? 1 : mItem.Situation == 4 ? 2 : mItem.IsPaid == true ? 3 : 0;

            QuestionDialogHelper.Show(context, context.GetString(Resource.String.lwSituation), "", context.GetString(Resource.String.lwQuestionYes), context.GetString(Resource.String.lwCancel), null,
                async (s, e) =>
                {
                    decimal mValue = Convert.ToDecimal(QuestionDialogHelper.MainValue);

                    // The chosen option index decides the new state. Any value outside 0–3 writes
                    // nothing, but the row redraw and summary below still run.
                    switch (mValue)
                    {
                        case 0:
                        {
                            mItem.Situation = 0;
                            // Option 0 restores normal charging: both price fields become
                            // RealPrice + ExtrasPrice (for example 8 + 1.5 = 9.5), and the
                            // discount and paid flag are cleared.
                            mItem.Price = mItem.RealPrice + mItem.ExtrasPrice;
                            mItem.DiscountPrice = mItem.RealPrice + mItem.ExtrasPrice;
                            mItem.DiscountValue = 0;
                            mItem.IsPaid = false;

                            await DatabaseHelper.dbAsync().UpdateAsync(mItem);
                            break;
                        }

                        case 1:
                        case 2:
                        {
                            // Situation 3 (treat) and 4 (no charge) charge nothing: every price
                            // field goes to zero but the row stays in the order.
                            mItem.Situation = mValue == 1 ? 3 : 4;
                            mItem.Price = 0;
                            mItem.DiscountPrice = 0;
                            mItem.DiscountValue = 0;
                            mItem.IsPaid = false;

                            await DatabaseHelper.dbAsync().UpdateAsync(mItem);
                            break;
                        }

                        // Option 3 restores the same full prices as option 0 but marks the row as
                        // paid.
                        case 3:
                        {
                            mItem.Situation = 0;
                            mItem.Price = mItem.RealPrice + mItem.ExtrasPrice;
                            mItem.DiscountPrice = mItem.RealPrice + mItem.ExtrasPrice;
                            mItem.DiscountValue = 0;
                            mItem.IsPaid = true;

                            await DatabaseHelper.dbAsync().UpdateAsync(mItem);
                            break;
                        }
                    }

                    adpOrder.NotifyItemChanged(position);

                    if (context is InventoryActivity)
                    {
                        (context as InventoryActivity).BasketSummary();
                    }
                    else
                    {
                        (context as CategoryActivity).BasketSummary();
                    }
                },
                null, null, DialogFlag.SelectSituation, mSelected, mSituationArray, true);
        }

        /// <summary>
        /// Deletes the swiped row in the same order as the dialog's delete button: database first,
        /// then RemoveItem with the row's Family and ServingOrder, then the summary and the
        /// empty-state check.
        /// </summary>
        public static async void OnItemDismiss(Context context, int position, adpOrder adpOrder, SlidingUpPanelLayout slidingUpPanel, AppCompatTextView txtRecyclerViewEmpty)
        {
            var mItem = adpOrder.GetItem(position);
            var mFamily = mItem.Family;
            var mServingOrder = mItem.ServingOrder;

            await DatabaseHelper.dbAsync().DeleteAsync(mItem);

            adpOrder.RemoveItem(position, mFamily, mServingOrder);

            if (context is InventoryActivity)
            {
                (context as InventoryActivity).BasketSummary();
            }
            else
            {
                (context as CategoryActivity).BasketSummary();
            }

            if (adpOrder.ItemCount == 0)
            {
                slidingUpPanel.SetPanelState(SlidingUpPanelLayout.PanelState.Collapsed);
                txtRecyclerViewEmpty.Visibility = Android.Views.ViewStates.Visible;
            }
            else
            {
                txtRecyclerViewEmpty.Visibility = Android.Views.ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Builds the display list by adding a header row each time Family or ServingOrder differs
        /// from the row before it. IsGroupRow 1 marks a family header and 2 a serving header.
        /// Headers are emitted on change, not by grouping, so the input must already be ordered by
        /// Family, then ServingOrder; otherwise the same header repeats.
        /// </summary>
        public static List<OrderContentModel> GetItemsForCart(List<OrderContentModel> items)
        {
            int mFamilyProcessed = -1;
            int mServingProcessed = -1;

            if (items.Any(x => x.Family > 0))
            {
                // Serving headers are added only if some row has ServingOrder > 0. When they are,
                // even rows with ServingOrder 0 get a header, because 0 differs from the starting
                // -1.
                var mIsServingNeeded = items.Any(x => x.ServingOrder > 0);
                var mInventoryItemsUI = new List<OrderContentModel>();

                foreach (var item in items)
                {
                    if (item.Family != mFamilyProcessed)
                    {
                        // Resetting the serving tracker makes the serving headers start again
                        // under each family. For example, families [1,1,2] with servings [1,2,1]
                        // give F1, S1, item, S2, item, F2, S1, item.
                        mServingProcessed = -1;
                        mFamilyProcessed = item.Family;

                        mInventoryItemsUI.Add(new OrderContentModel()
                        {
                            Family = item.Family,
                            IsGroupRow = 1
                        });
                    }

                    if (mIsServingNeeded == true && item.ServingOrder != mServingProcessed)
                    {
                        mServingProcessed = item.ServingOrder;

                        mInventoryItemsUI.Add(new OrderContentModel()
                        {
                            Family = item.Family,
                            ServingOrder = item.ServingOrder,
                            IsGroupRow = 2
                        });
                    }

                    mInventoryItemsUI.Add(item);
                }

                return mInventoryItemsUI;
            }
            else
            {
                // With no family above 0, only serving headers are added, and only if some
                // ServingOrder is above 0.
                if (items.Any(x => x.ServingOrder > 0))
                {
                    var mInventoryItemsUI = new List<OrderContentModel>();

                    foreach (var item in items)
                    {
                        if (item.ServingOrder != mServingProcessed)
                        {
                            mServingProcessed = item.ServingOrder;

                            mInventoryItemsUI.Add(new OrderContentModel()
                            {
                                ServingOrder = item.ServingOrder,
                                IsGroupRow = 2
                            });
                        }

                        mInventoryItemsUI.Add(item);
                    }

                    return mInventoryItemsUI;
                }
            }

            // If no row has a positive Family or ServingOrder, the same list instance is returned
            // unchanged.
            return items;
        }

        public static async Task SendOrder(Activity context, adpOrder adpOrder, string ipAddress, string phoneID, int userID, string username, string tableName, int fiscalSituation, bool checkItemsStatus, bool printOrder, bool tablesAlwaysVisibile)
        {
            try
            {
                var mInventoryItemsUI = adpOrder.GetItems();

                // Pizza matching validation
                if (SettingsManager.Get("EnableTicket", false))
                {
                    // The portion checks run only when tickets are enabled. A catalog name ending
                    // in '*' or '.' selects which check applies.
                    string mCatalogName = SettingsManager.Get("CatalogName", "");

                    if (mCatalogName.EndsWith('*'))
                    {
                        // In matching catalogs, rows with Code 1000 or 1001 add to the whole count
                        // and all other rows to the portion count, both summed by Quantity.
                        decimal mWholePizza = mInventoryItemsUI.Where(x => x.CatalogName.EndsWith('*') && new string[] { "1000", "1001" }.Contains(x.Code)).Sum(x => x.Quantity);
                        decimal mPizzaPortions = mInventoryItemsUI.Where(x => x.CatalogName.EndsWith('*') && !new string[] { "1000", "1001" }.Contains(x.Code)).Sum(x => x.Quantity);

                        // The order is blocked when portions exceed wholes; for example, 1 whole
                        // and 3 portions hides the loading dialog, shows the error and returns
                        // before anything is sent.
                        if (mWholePizza < mPizzaPortions)
                        {
                            LoadingDialogHelper.Hide();
                            QuestionDialogHelper.Show(context, context.GetString(Resource.String.lwError), context.GetString(Resource.String.lwErrorPizza), context.GetString(Resource.String.lwQuestionYes), null, null, null, null, null, DialogFlag.Empty);
                            return;
                        }
                    }

                    if (mCatalogName.EndsWith('.'))
                    {
                        // This check mirrors the '*' one with codes 1002 and 1003, and shows the
                        // same error text.
                        decimal mWholeDessert = mInventoryItemsUI.Where(x => x.CatalogName.EndsWith('.') && new string[] { "1002", "1003" }.Contains(x.Code)).Sum(x => x.Quantity);
                        decimal mDessertPortions = mInventoryItemsUI.Where(x => x.CatalogName.EndsWith('.') && !new string[] { "1002", "1003" }.Contains(x.Code)).Sum(x => x.Quantity);

                        if (mWholeDessert < mDessertPortions)
                        {
                            LoadingDialogHelper.Hide();
                            QuestionDialogHelper.Show(context, context.GetString(Resource.String.lwError), context.GetString(Resource.String.lwErrorPizza), context.GetString(Resource.String.lwQuestionYes), null, null, null, null, null, DialogFlag.Empty);
                            return;
                        }
                    }
                }

                // The room id comes from settings and defaults to 0 when none is stored.
                var mResult = await WebApiHelper.OrderAsync(ipAddress, context, mInventoryItemsUI, phoneID, userID, username, tableName, fiscalSituation, checkItemsStatus, printOrder, SettingsManager.Get("RoomID", 0));

                switch (mResult.responseCode)
                {
                    case 401:
                    {
                        ToastHelper.Show(context, context.GetString(Resource.String.lwErrorEmptyItem), "");
                        return;
                    }
                    case 403:
                    {
                        // Pipes in the server message become line breaks, and one pair of
                        // surrounding double quotes is removed; for example, "A|B" in quotes
                        // becomes A and B on two lines. The length check stops a lone quote from
                        // being trimmed.
                        string mErrorMessage = mResult.message.Replace("|", "\r\n");

                        if (mErrorMessage.Length >= 2 && mErrorMessage.StartsWith("\"") && mErrorMessage.EndsWith("\""))
                        {
                            mErrorMessage = mErrorMessage.Substring(1, mErrorMessage.Length - 2);
                        }

                        QuestionDialogHelper.Show(context, context.GetString(Resource.String.lwWaringValue), mErrorMessage, context.GetString(Resource.String.lwQuestionYes), null, null, null, null, null, DialogFlag.Empty);
                        return;
                    }

                    case 200:
                    {
                        // After a successful send, the table's rows are deleted from the local
                        // store using a parameterised table name.
                        await DatabaseHelper.dbAsync().QueryAsync<OrderContentModel>("Delete from OrderContentModel where TableName= @TableName ", tableName);

                        ToastHelper.Show(context, context.GetString(Resource.String.lwfrmMapToast2), "");

                        if (tablesAlwaysVisibile == true)
                        {
                            var mLastTableSituation = SettingsManager.Get("LastTableSituation", -1);

                            if (mLastTableSituation != -1 && fiscalSituation == (int)SalesType.Greek)
                            {
                                // For Greek sales, a previous situation of ZERO_REFERENCE or NEW
                                // becomes NEW and any other becomes COOK. Every other path resets
                                // the stored value to -1.
                                bool mNextSituation = mLastTableSituation == (int)OrderSituation.ZERO_REFERENCE || mLastTableSituation == (int)OrderSituation.NEW;

                                mLastTableSituation = mNextSituation == true ? (int)OrderSituation.NEW : (int)OrderSituation.COOK;

                                SettingsManager.Set("LastTableSituation", mLastTableSituation);
                            }
                            else
                            {
                                SettingsManager.Set("LastTableSituation", -1);
                            }

                            // The next screen depends on the flag: the tables overview when set,
                            // otherwise the numpad.
                            context.StartActivity(typeof(TablesTopViewActivity));
                        }
                        else
                        {
                            SettingsManager.Set("LastTableSituation", -1);
                            context.StartActivity(typeof(NumpadActivity));
                        }

                        context.OverridePendingTransition(Resource.Animation.left_in_left_change_full, Resource.Animation.right_out_left_change_full);
                        // FinishAffinity closes the current activity stack, so Back cannot return
                        // to the order that was just sent.
                        context.FinishAffinity();

                        break;
                    }
                    default:
                    {
                        // Any status other than 200, 401 or 403 shows the generic information
                        // toast.
                        ToastHelper.Show(context, context.GetString(Resource.String.lwInformationValue), "");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception hides the loading dialog, writes a log entry under the activity's
                // simple class name and shows the generic toast, so the error does not reach the
                // caller.
                LoadingDialogHelper.Hide();
                CatchException.LogFile(context.Class.SimpleName, ex);

                ToastHelper.Show(context, context.GetString(Resource.String.lwInformationValue), "");
            }
        }
    }
}
