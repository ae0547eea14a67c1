/*
 * Looks up a short English message for a numeric error code using one static switch, with no
 * fields and no call order to keep. Cases cover 1 to 208 except 59, 80, 103 and 131. Unlike
 * RbsAdimeError, the texts carry no suggested action in parentheses. A code without a case returns
 * the Greek fallback string shared with DatecsError and RbsAdimeError, so the numeric code, not
 * the text, is what identifies an error.
 */
namespace EftPosDataAccess.Errors
{
    public class RbsCashierError
    {
        /// <summary>
        /// Returns a string literal for every int argument and has no path that throws. The caller
        /// decides what to do with codes that reach the default.
        /// </summary>
        public static string Get(int error)
        {
            switch (error)
            {
                // 1 to 6 cover a malformed protocol command: missing fields, a field longer or
                // shorter than expected, or an unsupported command.
                case 1:
                    return
                        "The protocol command expects more fields";
                case 2:
                    return
                        "A protocol command field is longer than expected";
                case 3:
                    return
                        "A protocol command filed is smaller than expected";
                // 4 and 5 return identical text, so a logged message alone cannot show which of
                // the two the device sent; keep the number as well.
                case 4:
                    return
                        "Check the protocol command fields";
                case 5:
                    return
                        "Check the protocol command fields";
                case 6:
                    return
                        "The protocol command is not supported";
                // 7 to 12 report that a looked-up value does not exist or is wrong: the PLU,
                // department, VAT code, clerk index, clerk password or payment code.
                case 7:
                    return
                        "The PLU code doesn’t exist";
                case 8:
                    return
                        "The DPT Code doesn’t exist";
                case 9:
                    return
                        "Wrong VAT code";
                case 10:
                    return
                        "The Clerk’s index number doesn’t exist";
                case 11:
                    return
                        "Wrong Clerk’s password";
                case 12:
                    return
                        "The payment code doesn’t exist";
                case 13:
                    return
                        "The requested Fiscal record doesn’t exist";
                case 14:
                    return
                        "The requested Fiscal record type doesn’t exist";
                case 15:
                    return
                        "Printing type Error";
                // 16 asks for a Z report before the command can run, a condition RbsAdimeError
                // reports under 10. The numbering differs between the two tables, so a code must
                // be looked up in the table that matches its source.
                case 16:
                    return
                        "The day is open, issue a Z- Report first";
                case 17:
                    return
                        "Disconnect Jumpers first";
                case 18:
                    return
                        "Wrong TIME, not allowed operation";
                case 19:
                    return
                        "CAN NOT PERFORM SALES";
                case 20:
                    return
                        "A transaction is open, close the transaction first";
                case 21:
                    return
                        "Receipt in Payment";
                case 22:
                    return
                        "CASH IN/OUT transaction in progress";
                case 23:
                    return
                        "Wrong VAT rate";
                case 24:
                    return
                        "Price Error";
                // As an example of that difference, Get(25) here says the ECR's online
                // communication is on, while RbsAdimeError.Get(25) reports the printer's paper
                // end.
                case 25:
                    return
                        "The online communication of the ECR is ON";
                case 26:
                    return
                        "The ECR is busy, try again later";
                case 27:
                    return
                        "Invalid sales operation";
                case 28:
                    return
                        "Invalid Discount/Markup type";
                case 29:
                    return
                        "No more headers can be programmed";
                // 30 and 31 share one text, like 4 and 5.
                case 30:
                    return
                        "A user’s report is open";
                case 31:
                    return
                        "A user’s report is open";
                case 32:
                    return
                        "The Fiscal Memory has no transactions";
                case 33:
                    return
                        "Discount/Markup index number Error";
                case 34:
                    return
                        "You can’t program any more PLUs";
                case 35:
                    return
                        "Error in BMP Data";
                case 36:
                    return
                        "The BMP index number doesn’t exist";
                case 37:
                    return
                        "The category index number doesn’t exist";
                case 38:
                    return
                        "Printer ID index Error";
                case 39:
                    return
                        "Error printing type";
                case 40:
                    return
                        "Unit ID index Error";
                case 41:
                    return
                        "No more sales can be performed";
                case 42:
                    return
                        "Keyboard Error-or keyboard disconnected";
                case 43:
                    return
                        "Battery Error.";
                // 43 to 51 are printer and fiscal-memory hardware states such as a battery fault,
                // paper end, cutter error, overheating, an offline fiscal memory and an open
                // cover.
                case 44:
                    return
                        "Paper end.";
                case 45:
                    return
                        "Error with the cutter.";
                case 46:
                    return
                        "The printer is disconnected.";
                case 47:
                    return
                        "Printer overheated.";
                case 48:
                    return
                        "The fiscal memory is offline.";
                case 49:
                    return
                        "Fatal Error.";
                case 50:
                    return
                        "Jumpers are still ON.";
                case 51:
                    return
                        "The printer’s cover is open.";
                case 52:
                    return
                        "No more VATs can be programmed";
                case 53:
                    return
                        "No more lines.";
                case 54:
                    return
                        "Into Menu.";
                case 55:
                    return
                        "No Ticket Discount.";
                case 56:
                    return
                        "Not supported.";
                case 57:
                    return
                        "Access not allowed for current clerk.";
                // The switch goes from 58 to 60, so Get(59) falls to the Greek default while
                // Get(58) and Get(60) return English text.
                case 58:
                    return
                        "Wrong Baud Rate.";
                case 60:
                    return
                        "Inactive PLU.";
                case 61:
                    return
                        "Fiscal Memory is full.";
                case 62:
                    return
                        "Wrong Coupon Index";
                case 63:
                    return
                        "Larger Quantity Value than the one allowed.";
                case 64:
                    return
                        "Inactive payment type.";
                case 65:
                    return
                        "Inactive DPT.";
                case 66:
                    return
                        "No more Stock";
                case 67:
                    return
                        "Serial port error";
                case 68:
                    return
                        "Cannot open Drawer.";
                case 69:
                    return
                        "Open ticket";
                case 70:
                    return
                        "There is not an open receipt.";
                case 71:
                    return
                        "Error in SD reports.";
                case 72:
                    return
                        "Inactive ticket";
                case 73:
                    return
                        "Wrong coupon";
                case 74:
                    return
                        "Discount/Markup limit is exceeded.";
                case 75:
                    return
                        "Zero Discount/Markup.";
                case 76:
                    return
                        "Description is blank.";
                case 77:
                    return
                        "Wrong barcode";
                case 78:
                    return
                        "Wrong Key code.";
                // 80 is skipped as well. 81 and 99 both return "The SD is full.", and 43 and 106
                // differ only by a trailing period, so equal or near-equal texts do not imply
                // equal codes.
                case 79:
                    return
                        "EJ Transfer";
                case 81:
                    return
                        "The SD is full.";
                case 82:
                    return
                        "The SD is old.";
                case 83:
                    return
                        "Negative Receipt total.";
                case 84:
                    return
                        "Clientindex Error";
                case 85:
                    return
                        "Wrong Client code.";
                case 86:
                    return
                        "Out of limits bonus.";
                case 87:
                    return
                        "Wrong Promotion link index.";
                case 88:
                    return
                        "WORD NOT ALLOWED";
                case 89:
                    return
                        "Error in barcode data.";
                case 90:
                    return
                        "Change is not allowed for this Payment type.";
                case 91:
                    return
                        "Must insert the payment amount.";
                case 92:
                    return
                        "Same Header lines.";
                case 93:
                    return
                        "In Error Message.";
                case 94:
                    return
                        "Not found SD data.";
                case 95:
                    return
                        "There is no more data to read from SD.";
                case 96:
                    return
                        "Set the limit to read SD data.";
                // 97 and 98 are the per-receipt and per-day sales limits, which RbsAdimeError
                // reports as 116 and 117.
                case 97:
                    return
                        "Receipt sales amount exceeded.";
                case 98:
                    return
                        "Daily sales amount exceeded.";
                case 99:
                    return
                        "The SD is full.";
                case 100:
                    return
                        "Wrong ticket index";
                case 101:
                    return
                        "Fiscal Communication problem.";
                // The next case is 104, so 103 also returns the default.
                case 102:
                    return
                        "Cannot transfer payment amount";
                case 104:
                    return
                        "LCD disconnection";
                // 105 and 184 both report an SD disconnection under different codes.
                case 105:
                    return
                        "SD disconnection";
                case 106:
                    return
                        "Battery Error";
                case 107:
                    return
                        "NAND Memory full";
                case 108:
                    return
                        "Wrong TIN";
                case 109:
                    return
                        "Empty EJ";
                case 110:
                    return
                        "Invalid IP";
                case 111:
                    return
                        "Invalid refund";
                case 112:
                    return
                        "Invalid void";
                case 113:
                    return
                        "Exceed amount limit";
                case 114:
                    return
                        "Null header";
                case 115:
                    return
                        "Inactive clerk";
                case 116:
                    return
                        "Barcode error";
                case 117:
                    return
                        "Need program TIN";
                case 118:
                    return
                        "SD memory need format";
                case 119:
                    return
                        "Wrong Date";
                case 120:
                    return
                        "Wrong Time";
                case 121:
                    return
                        "Call technician";
                case 122:
                    return
                        "Cannot open EJ file";
                case 123:
                    return
                        "Cannot write EJ file";
                case 124:
                    return
                        "Cannot read EJ file";
                case 125:
                    return
                        "Wrong GSIS AES Key";
                case 126:
                    return
                        "Cannot change";
                case 127:
                    return
                        "Ethernet communication error";
                case 128:
                    return
                        "Send GSIS error";
                case 129:
                    return
                        "Fiscal Blank";
                // The switch goes from 130 to 132, leaving 131 to the default.
                case 130:
                    return
                        "Web Services file error";
                case 132:
                    return
                        "Active GPRS";
                case 133:
                    return
                        "Wrong Activate Services Key";
                case 134:
                    return
                        "Cannot open file in SD";
                case 135:
                    return
                        "Cannot write file in SD";
                case 136:
                    return
                        "Need quantity";
                case 137:
                    return
                        "Receipt closed";
                case 138:
                    return
                        "Unauthorized function";
                case 139:
                    return
                        "Already used coupon";
                case 140:
                    return
                        "Invalid key for services’ activation or already activated";
                case 141:
                    return
                        "Invalid client coupon";
                case 142:
                    return
                        "Inactive client";
                case 143:
                    return
                        "Barcode error (not valid EAN)";
                case 144:
                    return
                        "Same client code";
                // "Reserved" is returned for 145, 148 to 150, 153 to 161, 172, 174, 178, 179 and
                // 182. This is distinct from the default: a reserved code yields English text,
                // while an unlisted one yields the Greek fallback.
                case 145:
                    return
                        "Reserved";
                case 146:
                    return
                        "Error in header FM write";
                case 147:
                    return
                        "No more clients";
                case 148:
                    return
                        "Reserved";
                case 149:
                    return
                        "Reserved";
                case 150:
                    return
                        "Reserved";
                case 151:
                    return
                        "Inactive Ethernet";
                case 152:
                    return
                        "Client not found";
                case 153:
                    return
                        "Reserved";
                case 154:
                    return
                        "Reserved";
                case 155:
                    return
                        "Reserved";
                case 156:
                    return
                        "Reserved";
                case 157:
                    return
                        "Reserved";
                case 158:
                    return
                        "Reserved";
                case 159:
                    return
                        "Reserved";
                case 160:
                    return
                        "Reserved";
                case 161:
                    return
                        "Reserved";
                case 162:
                    return
                        "Read SD File";
                case 163:
                    return
                        "Need to confirm new invoice row";
                case 164:
                    return
                        "Open EJ";
                case 165:
                    return
                        "Write EJ";
                case 166:
                    return
                        "Wait to synchronize with date/time received from GSIS";
                case 167:
                    return
                        "Unregister User (Link4All)";
                case 168:
                    return
                        "Zero receipt total";
                case 169:
                    return
                        "Wrong or does not exist activation code";
                case 170:
                    return
                        "BUSY in send to GSIS";
                case 171:
                    return
                        "Wrong Code";
                case 172:
                    return
                        "Reserved";
                case 173:
                    return
                        "Programming Memory Index Error";
                case 174:
                    return
                        "Reserved";
                case 175:
                    return
                        "Inactive Table";
                case 176:
                    return
                        "Need subtotal first";
                case 177:
                    return
                        "Same GSIS AES Key";
                case 178:
                    return
                        "Reserved";
                case 179:
                    return
                        "Reserved";
                case 180:
                    return
                        "Expired Licence (Link4All)";
                case 181:
                    return
                        "Inactive Invoice Type";
                case 182:
                    return
                        "Reserved";
                case 183:
                    return
                        "Wrong/Missing Invoice Issuer Information";
                case 184:
                    return
                        "SD Disconnection";
                case 185:
                    return
                        "Not valid SD";
                // 186 to 188, 193 and 194 cover EFTPOS, and their wording matches RbsAdimeError
                // 156, 157, 159, 158 and 178 respectively. This shows again that one condition
                // carries a different number in each table.
                case 186:
                    return
                        "EFTPOS Payment Failed";
                case 187:
                    return
                        "EFTPOS Fail to read transactions";
                case 188:
                    return
                        "Inactive EFTPOS";
                case 189:
                    return
                        "Reserved IP Address";
                case 190:
                    return
                        "FM in pause";
                case 191:
                    return
                        "Inactive GSIS send";
                case 192:
                    return
                        "Wrong company category";
                case 193:
                    return
                        "EFTPOS payment in progress";
                case 194:
                    return
                        "Wrong EFTPOS transaction type";
                // 195 to 202 and 206 concern tables. 195 and 196 are opposite states: one means
                // tables are still open, the other that the table is closed.
                case 195:
                    return
                        "Open Table";
                case 196:
                    return
                        "Close Table";
                case 197:
                    return
                        "Abort by user";
                case 198:
                    return
                        "Close Table failure";
                case 199:
                    return
                        "Info of transaction lines available for transfer between tables";
                // 200 returns "Not Used" rather than falling through, so it still produces English
                // text.
                case 200:
                    return
                        "Not Used";
                case 201:
                    return
                        "Closure of a Table is in progress";
                case 202:
                    return
                        "No more lines available for transfer between tables";
                case 203:
                    return
                        "Not open day";
                case 204:
                    return
                        "Fee category is inactive";
                // 205 asks the caller to confirm or reject a firmware upgrade, so not every code
                // here is a failure.
                case 205:
                    return
                        "There is new Firmware, confirm or reject the upgrade";
                case 206:
                    return
                        "Table is in wrong state";
                case 207:
                    return
                        "Inactive Additional Vat Rate";
                case 208:
                    return
                        "Clerk Locked";
                // Any int not matched above lands here, including 0, negatives and everything past
                // 208.
                default:
                    return "Αγνωστο σφάλμα ανάγνωσης";
            }
        }
    }
}
