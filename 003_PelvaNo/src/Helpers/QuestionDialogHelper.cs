/*
 * Builds and shows a bottom-anchored AlertDialog whose content depends on a DialogFlag: a plain
 * message, a text or number field, a discount or change calculator, or a NumberPicker. The result
 * is not returned. It is written to the static MainValue as the user edits, so its type depends on
 * the flag (decimal, int, string or null), and Show resets it to null first. Buttons are added
 * only for non-null labels and call the given handlers. Closing the dialog hides the keyboard if a
 * text field was used. DiscountCalculation is shared by the discount field and its unit toggle.
 */
using System;
using System.Globalization;
using System.Text;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PelvaNo.Activities;
using Android.Text;
using System.Security.AccessControl;
using FFImageLoading;
using Android.Views.InputMethods;
using Android.Telephony;
using PelvaNo.Activities_Optimized;
using CategoryActivity = PelvaNo.Activities_Optimized.CategoryActivity;
using static Android.Renderscripts.ScriptGroup;

namespace PelvaNo.Helpers
{
    public class QuestionDialogHelper
    {
        /// <summary>
        /// Result of the most recent dialog; all dialogs share it, so a second Show replaces the
        /// first one's value.
        /// </summary>
        public static object MainValue;

        public static void Show(Context context, string title, string message,
                                string ok, string cancel = null, string neutral = null,
                                EventHandler<DialogClickEventArgs> okEvent = null, EventHandler<DialogClickEventArgs> cancelEvent = null, EventHandler<DialogClickEventArgs> neutralEvent = null,
                                DialogFlag dialogFlag = DialogFlag.Empty, decimal value = 0, string[] array = null, bool cancelable = true)
        {
            View view = null;

            MainValue = null;
            AppCompatEditText txtValue = null;

            using (var alert = new AlertDialog.Builder(context, Resource.Style.MyAlertDialogTheme))
            {
                // Flags not listed map to 0; only Empty skips inflating a view and shows the
                // message instead.
                int LayoutID = dialogFlag switch
                {
                    DialogFlag.DecimalPrice or DialogFlag.DecimalQuantity or DialogFlag.TransferTable or DialogFlag.DecimalQuantity2 => Resource.Layout.layout_custom_dialog_userinput,
                    DialogFlag.Discount => Resource.Layout.layout_custom_dialog_discount,
                    DialogFlag.Change => Resource.Layout.layout_custom_dialog_change,
                    DialogFlag.SelectSituation or DialogFlag.SelectCatalog or DialogFlag.IntegerQuantity => Resource.Layout.layout_custom_dialog_picker,
                    _ => 0
                };

                if (dialogFlag != DialogFlag.Empty)
                {
                    view = LayoutInflater.From(context).Inflate(LayoutID, null);
                    alert.SetView(view);
                }

                switch (dialogFlag)
                {
                    case DialogFlag.Discount:
                        {
                            txtValue = view.FindViewById<AppCompatEditText>(Resource.Id.EditTextDiscount);
                            var txtTotal = view.FindViewById<AppCompatTextView>(Resource.Id.txtTotalDiscount);
                            var btnDiscount = view.FindViewById<AppCompatButton>(Resource.Id.btnDiscount);

                            // Before any input the total is the full amount, formatted as currency
                            // in the current culture.
                            txtTotal.Text = $"{value:c2}";
                            btnDiscount.Click += (object sender, EventArgs e) =>
                            {
                                // Switches the unit between percent and euro and recalculates the
                                // same typed number in the new unit.
                                btnDiscount.Text = btnDiscount.Text == "%" ? "€" : "%";
                                DiscountCalculation(value, txtValue, txtTotal, btnDiscount);
                            };

                            txtValue.AfterTextChanged += (object sender, AfterTextChangedEventArgs e) =>
                            {
                                DiscountCalculation(value, txtValue, txtTotal, btnDiscount);
                            };

                            break;
                        }
                    case DialogFlag.TransferTable:
                        {
                            txtValue = view.FindViewById<AppCompatEditText>(Resource.Id.txtValue);
                            // A value of 1 switches the field to capitalised text input; MainValue
                            // is then the raw typed text.
                            if (value == decimal.One)
                            {
                                txtValue.InputType = InputTypes.ClassText | InputTypes.TextFlagCapCharacters;
                            }
                            txtValue.Hint = context.GetString(Resource.String.roomnumber);

                            txtValue.AfterTextChanged += (object sender, AfterTextChangedEventArgs e) =>
                            {
                                MainValue = txtValue.Text;
                            };

                            break;
                        }
                    case DialogFlag.DecimalPrice or DialogFlag.DecimalQuantity2:
                        {
                            txtValue = view.FindViewById<AppCompatEditText>(Resource.Id.txtValue);
                            txtValue.Hint = dialogFlag == DialogFlag.DecimalPrice ? context.GetString(Resource.String.DialogPriceHint) : context.GetString(Resource.String.DialogQuantityHint);
                            txtValue.AfterTextChanged += (object sender, AfterTextChangedEventArgs e) =>
                            {
                                if (txtValue.Text.Length == 0)
                                {
                                    // An empty field counts as zero here, whereas DecimalQuantity
                                    // uses null.
                                    MainValue = decimal.Zero;
                                }
                                else if (txtValue.Text.Length == 1 && txtValue.Text == ".")
                                {
                                    // A lone "." becomes "0." with the cursor at the end; setting
                                    // Text runs this handler again with the new text.
                                    txtValue.Text = "0.";
                                    txtValue.SetSelection(txtValue.Text.Length);
                                }
                                else if (txtValue.Text.Length > 0)
                                {
                                    // Parsed with the invariant culture, so "." is the decimal
                                    // separator whatever the device locale.
                                    MainValue = Convert.ToDecimal(txtValue.Text, CultureInfo.InvariantCulture);
                                }
                            };

                            break;
                        }
                    case DialogFlag.DecimalQuantity:
                        {
                            txtValue = view.FindViewById<AppCompatEditText>(Resource.Id.txtValue);
                            txtValue.AfterTextChanged += (object sender, AfterTextChangedEventArgs e) =>
                            {
                                if (txtValue.Text.Length == 0)
                                {
                                    // Empty gives null; otherwise MainValue is the text itself,
                                    // not a parsed number.
                                    MainValue = null;
                                }
                                else if (txtValue.Text.Length == 1 && txtValue.Text == ".") 
                                {
                                    txtValue.Text = "0.";
                                    txtValue.SetSelection(txtValue.Text.Length);
                                }
                                else if (txtValue.Text.Length > 0)
                                {
                                    MainValue = txtValue.Text;
                                }
                            };

                            break;
                        }
                    case DialogFlag.IntegerQuantity:
                        {
                            var pickerValue = view.FindViewById<NumberPicker>(Resource.Id.pickerValue);
                            if (context is InventoryActivity || context is CategoryActivity)
                            {
                                // Quantity pickers in these two activities start at 1; elsewhere
                                // the picker's default minimum of 0 stays.
                                pickerValue.MinValue = 1;
                            }
                            pickerValue.MaxValue = 100;
                            // value is the starting quantity, so 3 opens the wheel at 3; the range
                            // ends at 100.
                            pickerValue.Value = Convert.ToInt32(value);
                            pickerValue.WrapSelectorWheel = false;
                            // Confirming without moving the wheel gives the starting value.
                            MainValue = pickerValue.Value;
                            pickerValue.ValueChanged += (object sender, NumberPicker.ValueChangeEventArgs e) =>
                            {
                                MainValue = pickerValue.Value;
                            };

                            break;
                        }
                    case DialogFlag.SelectCatalog or DialogFlag.SelectSituation:
                        {
                            var pickerValue = view.FindViewById<NumberPicker>(Resource.Id.pickerValue);
                            // array supplies the labels; MainValue is the chosen index, not the
                            // label, so picking the third entry gives 2.
                            pickerValue.SetDisplayedValues(array);
                            pickerValue.MaxValue = array.Length - 1;
                            pickerValue.Value = Convert.ToInt32(value);
                            pickerValue.WrapSelectorWheel = false;
                            MainValue = pickerValue.Value;
                            pickerValue.ValueChanged += (object sender, NumberPicker.ValueChangeEventArgs e) =>
                            {
                                MainValue = pickerValue.Value;
                            };

                            break;
                        }
                    case DialogFlag.Change:
                        {
                            txtValue = view.FindViewById<AppCompatEditText>(Resource.Id.EditTextChange);
                            var txtTotal = view.FindViewById<AppCompatTextView>(Resource.Id.txtTotalChange);

                            // value is the amount due, the field holds the amount tendered and the
                            // total shows the change: with 12.50 due, typing 20 shows 7.50 and
                            // typing 10 shows -2.50.
                            txtTotal.Text = $"{0:c2}";

                            txtValue.AfterTextChanged += (object sender, AfterTextChangedEventArgs e) =>
                            {
                                if (txtValue.Text.Length == 0)
                                {
                                    MainValue = decimal.Zero;
                                    txtTotal.Text = $"{0:c2}";
                                }
                                else if (txtValue.Text.Length == 1 && txtValue.Text == ".")
                                {
                                    txtValue.Text = "0.";
                                    txtValue.SetSelection(txtValue.Text.Length);
                                }
                                else if (txtValue.Text.Length > 0)
                                {
                                    decimal amountTendered = Convert.ToDecimal(txtValue.Text, CultureInfo.InvariantCulture);
                                    // A tendered amount of zero displays zero change, while
                                    // MainValue becomes minus the amount due.
                                    txtTotal.Text = amountTendered == decimal.Zero ? $"{0:c2}" : $"{(amountTendered - value):c2}";
                                    MainValue = (amountTendered - value);
                                }
                            };

                            break;
                        }
                    case DialogFlag.Empty:
                        {
                            alert.SetMessage(message);
                            break;
                        }
                }
                alert.SetTitle(title);

                if (ok != null)
                {
                    // A null handler still gives a button, which closes the dialog.
                    alert.SetPositiveButton(ok, okEvent);
                }
                if (cancel != null)
                {
                    alert.SetNegativeButton(cancel, cancelEvent);
                }
                if (neutral != null)
                {
                    alert.SetNeutralButton(neutral, neutralEvent);
                }

                using AlertDialog alertDialog = alert.Create();
                alertDialog.Window.SetGravity(GravityFlags.Bottom);
                // cancelable decides whether the back key or a touch outside closes the dialog.
                alertDialog.SetCancelable(cancelable);
                alertDialog.Show();

                // txtValue stays null for pickers and message dialogs, so the keyboard is hidden
                // only for text-entry flags.
                alertDialog.DismissEvent += (object sender, EventArgs e) =>
                {
                    if (txtValue != null)
                    {
                        InputMethodManager imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                        imm.HideSoftInputFromWindow(txtValue.WindowToken, 0);
                    }
                };
            }
        }

        #region Methods

        /// <summary>
        /// Recomputes the discounted total from the original amount and the typed discount, and
        /// stores the discount as a percentage in MainValue in both units. With an original of 20,
        /// "%" mode and 10 show 18.00 with MainValue 10; "€" mode and 5 show 15.00 with MainValue
        /// 25.
        /// </summary>
        private static void DiscountCalculation(decimal value,
                                               AppCompatEditText txtValue,
                                               AppCompatTextView txtTotal,
                                               AppCompatButton btnDiscount)
        {
            if (txtValue.Text.Length == 0)
            {
                MainValue = decimal.Zero;
                // Empty input means no discount, so the full amount is shown.
                txtTotal.Text = $"{value:c2}";
                return;
            }
            else if (txtValue.Text.Length == 1 && txtValue.Text == ".")
            {
                txtValue.Text = "0.";
                txtValue.SetSelection(txtValue.Text.Length);
                return;
            }

            if (txtValue.Text.Length > 0)
            {
                decimal originalPrice = value, discountValue = Convert.ToDecimal(txtValue.Text, CultureInfo.InvariantCulture);
                decimal newPrice = default(decimal);

                // The unit is read from the toggle button's current label.
                if (btnDiscount.Text == "%")
                {
                    newPrice = originalPrice - (originalPrice * (0.01m * discountValue));
                    MainValue = discountValue;
                }
                else
                {
                    newPrice = originalPrice - discountValue;
                    // Converting to a percentage divides by originalPrice; of a zero price there
                    // is no percentage to take (0).
                    MainValue = originalPrice == 0 ? 0m : discountValue * 100 / originalPrice;
                }

                txtTotal.Text = $"{newPrice:c2}";
            }
        }

        #endregion
    }
}
