/*
 * Translates a numeric error code into an English message through a single static switch; the
 * class keeps no state, so Get can be called at any time and in any order. Codes run from 1 to 209
 * with one hole at 21. Most texts follow a "problem (suggested action)" shape, with an empty pair
 * of parentheses where no action is given. A code without a case returns the same Greek fallback
 * string used by the other error tables in this namespace: that covers the hole, zero, negatives
 * and anything above 209.
 */
namespace EftPosDataAccess.Errors
{
    public class RbsAdimeError
    {
        /// <summary>
        /// A pure lookup whose result depends only on the argument and which has no failing path.
        /// Callers can therefore pass the raw code from a reply straight in, without range checks
        /// of their own.
        /// </summary>
        public static string Get(int error)
        {
            switch (error)
            {
                // Codes 1 to 6 describe a malformed request: a wrong field count, a field too
                // long, too short or of the wrong fixed size, a range or type failure, or an
                // unknown request code. They point at the command that was built rather than at
                // the device's state.
                case 1:
                    return
                        "Wrong number of fields (Check the command's field count)";
                case 2:
                    return "Field too long (A field is long: check it & retry)";
                case 3:
                    return "Field too small (A field is small: check it & retry)";
                case 4:
                    return
                        "Field fixed size mismatch (A field size is wrong: check it & retry)";
                case 5:
                    return
                        "Field range or type check failed (Check ranges or types in command)";
                case 6:
                    return
                        "Bad request code (Correct the request code (unknown))";
                case 7:
                    return
                        "Fiscal Record Number error (The requested fiscal record number is wrong)";
                case 8:
                    return
                        "Fiscal Record Type error (The requested fiscal record type is wrong)";
                case 9:
                    return "Printing type bad (Correct the specified printing style)";
                // 10, 20 and 24 all name a Z report as the way forward; 20, for instance, means 24
                // hours have passed since the last Z closure.
                case 10:
                    return
                        "Cannot execute with day open (Issue a Z report to close the day)";
                // 11, 12 and 35 concern the real-time clock. 12 also covers a date earlier than an
                // existing fiscal record.
                case 11:
                    return
                        "RTC programming requires jumper (Short the 'clock' jumper and retry)";
                case 12:
                    return
                        "RTC date or time invalid (Check the date/time range. Also check if date is prior to a date of a fiscal record)";
                case 13:
                    return
                        "No records in fiscal period (No suggested action; the operation cannot be executed in the specified period)";
                // 14 and 23 describe a temporary busy condition whose suggested action is to wait,
                // unlike 26 to 29, which ask for service.
                case 14:
                    return
                        "Device is busy in another task (Wait for the device to get ready)";
                case 15:
                    return
                        "No more header records allowed (No suggested action; the header programming cannot be executed because the Fiscal memory cannot hold more records)";
                case 16:
                    return
                        "Cannot execute with block open (The specified command requires no open signature       block for proceeding. Close the block and retry)";
                case 17:
                    return "Transaction not opened (Open a transaction first)";
                case 18:
                    return "Sign Data Error (Error in signing the electronic data)";
                case 19:
                    return "Sign Error (error in signing)";
                case 20:
                    return
                        "Z closure time limit (Means that 24 hours passed from the last Z closure. Issue a Z and retry)";
                // The switch jumps from 20 to 22, so Get(21) returns the Greek fallback while
                // Get(151) returns "Reserved ()". A reserved code yields readable text and the
                // hole does not.
                case 22:
                    return
                        "Z closure record bad (The requested Z record is unreadable (damaged). Device requires service)";
                // 23 means manual keyboard use of the device has suspended the protocol. The text
                // advises waiting or informing the application user until that browsing ends.
                case 23:
                    return
                        "User browsing in progress (The user is accessing the device by manual operation. The protocol usage is suspended until the user terminates the keyboard browsing. Just wait or inform application user.)";
                case 24:
                    return
                        "No more Invoice (Take a Z Report in order to continue issuing an invoice)";
                case 25:
                    return
                        "Printer paper end detected (Replace the paper roll and retry)";
                // 25 to 29 describe printer or fiscal-unit conditions. Of these, only 25 can be
                // cleared by the operator, by replacing the paper roll; the rest ask for service
                // or replacement.
                case 26:
                    return
                        "Printer is offline (Printer disconnection. Service required)";
                case 27:
                    return
                        "Fiscal unit is offline (Fiscal disconnection. Service required)";
                case 28:
                    return
                        "Fatal hardware fiscal error (Mostly fiscal errors. Service required)";
                case 29:
                    return "Fiscal unit is full (Need fiscal replacement. Service)";
                case 30:
                    return
                        "No Data for Signature (There are no data to be signed)";
                case 31:
                    return
                        "Signature not in range (The signature number is not in range)";
                case 32:
                    return
                        "Battery fault detected (If problem persists, service required)";
                case 33:
                    return
                        "Open day for signature reprint (Close the day to reprint signature)";
                case 34:
                    return
                        "Reprint Signature CMOS error (Signature cannot be reprinted due to CMO error. Call service)";
                case 35:
                    return
                        "Real-Time Clock needs programming (This means that the RTC has invalid Data and needs to be reprogrammed. As a consequence, service is needed). (This means that the RTC has invalid Data and needs to be reprogrammed. As a consequence, service is needed)";
                case 36:
                    return
                        "JUMPERON (The Jumper are on, They must be removed for the operation to continue.)";
                // From 36 to 88 the messages lead with an upper-case tag followed by an
                // explanation, for example "INVSALEOP" for a sale type outside S/V/R.
                case 37:
                    return "INVSALEOP (Error Sale type It must be S/V/R)";
                // Several texts state the range the device accepts: departments 1–5 for 38 and 85,
                // and payments 1–3 (1=CASH, 2=CARD, 3=CREDIT) for 40. PLU codes 1–200 apply to 83
                // and categories 1–20 to 84. A caller receiving one of these can check its own
                // value against that range.
                case 38:
                    return
                        "DPTINDEXERR (Department’s code number out of range (1-5))";
                case 39:
                    return
                        "VATRATE (The VAT rate sent by the PC isn’t equal to the device’s one)";
                case 40:
                    return
                        "PAYMENTINDEXERR (Payment’s code is out of range (1-3) 1=CASH, 2=CARD, 3=CREDIT)";
                case 41:
                    return
                        "Printer Time Out (Connection with Printer Head cannot be established)";
                case 42:
                    return "COVEROPEN (The printer tray is opened)";
                case 43:
                    return "SLIP Printer Error (The slip printer is not ready)";
                case 44:
                    return "Printer Head Error (The printer's Head is damaged)";
                case 45:
                    return "Sensor Error (Sensor is damaged)";
                case 46:
                    return "Sensor Reading Error (The Sensor cannot read)";
                case 47:
                    return
                        "NOTENDREADLEGAL (There are illegal receipts in the journal that must be read)";
                case 48:
                    return
                        "NOTENDREADILEGAL (There are legal receipts in the journal that must be read)";
                case 49:
                    return
                        "WRONGILEGALNUMBER (The requested illegal receipt doesn’t exist in the electronic journal)";
                case 50:
                    return "FLASHERROR (CARD reading problem)";
                case 51:
                    return
                        "NOTFOUNDRECEIPT (The requested legal receipt doesn’t exist in the electronic journal)";
                case 52:
                    return "NOMOREILEGALRECEIP (There are no more receipts to be read in the CARD)";
                case 53:
                    return
                        "NOTSTARTREAD (Device must first be told about the reading of the CARD before the CARD’s reading begins)";
                case 54:
                    return "NOTFINISHREADRECEIPTDATA (The CARD’s reading isn’t finished)";
                case 55:
                    return "NOTREADFORFOUNDRECEIPT (A record hasn’t been read)";
                // The text for 56 reports a successful card read, so not every entry in this table
                // describes a failure.
                case 56:
                    return "ENDREADFLAS (The CARD’s reading was successful)";
                case 57:
                    return "HWTRAYAGAN (Error reading the CARD, please try again)";
                case 58:
                    return
                        "NOTSTARTREADFLASH (Device must first be told about the reading of the CARD before the CARD’s reading begins)";
                case 59:
                    return
                        "NOTFOUNDOPENDAY (DAY isn’t opened and no transactions are present)";
                // 60 states a limit of six comment lines per receipt.
                case 60:
                    return
                        "NOMOREINRECEIPTLINES (No more than 6 comment lines can be printed on the receipt)";
                case 61:
                    return "NOTTRANSFERFLASH (The CARD’s data transfer to the PC isn’t over yet)";
                case 62:
                    return "PRINTERDISCONECT (Printer is disconnected)";
                case 63:
                    return
                        "TRANSACTIONINPROGRES (Another device’s function is in progress)";
                case 64:
                    // 64 and 65 are opposite states: 64 when a receipt is needed but none is open,
                    // 65 when one is already open. 186 and 75 carry near-identical meanings under
                    // other numbers.
                    return "TRANSACTIONNOTOPEN (There is no opened receipt)";
                case 65:
                    return "TRANSACTIONISOPEN (There is an opened receipt)";
                case 66:
                    return
                        "NOMOREVAT (No more VTA codes can be programmed in the fiscal memory)";
                case 67:
                    return "CASHINOPEN (Cash in is in progress)";
                case 68:
                    return "CASHOUTOPEN (Cash out is in progress)";
                case 69:
                    return "INPAYMENT (Payment is in progress)";
                case 70:
                    // 70, 71, 72, 106 and 187 all concern discount/markup amounts. Both 70 and 187
                    // reject a zero amount, and 187 adds that the amount must exceed 0.00.
                    return "NOZERODM (No zero Discount/Markup is allowed)";
                case 71:
                    return
                        "MAXDISCOUNTINVAT (Greater Discount than the device’s VAT amount)";
                case 72:
                    return
                        "MAXDMINTRANSTOTAL (The discount exceeds the minimum transaction amount)";
                case 73:
                    return "NOTEQUALDMGETSUM (VAT’s allocation’s totals do not match)";
                case 74:
                    return "NEGATIVEVATSALES (No negative sales-transactions are allowed)";
                case 75:
                    return
                        "MUSTCLOSETRANSACTION (The receipt must be closed in order for the function to continue)";
                case 76:
                    return "FLASHFULL (CARD is full, it must be read)";
                case 77:
                    return "NOZEROVAT (The VAT rate cannot be 0)";
                case 78:
                    return
                        "NOSANEVATRATE (No equal VAT rates in different categories)";
                case 79:
                    return "NOSALESZEROPRICE (Zero sale’s price cannot occur)";
                case 80:
                    return "NODATAFORPRNX (There are no transactions-A X Report cannot be issued)";
                case 81:
                    return "WORNIGDATE (DATE/TIME Error. Call service)";
                case 82:
                    return
                        "FLASSTOPWORK (CARD error. The device cannot perform sales)";
                case 83:
                    return "NOTVALIDPLU (PLU Internal Code Error (1-200))";
                case 84:
                    return "INVALIDCATEGORI (Category Code Error (1-20))";
                case 85:
                    return "INVALID DPT (Department Code Error  (1-5))";
                case 86:
                    return "BMP Index Error (The BMP Index Number is not correct)";
                case 87:
                    return "Cutter Error (Turn off the device and try again)";
                case 88:
                    // 88 says the device is in an after-CMOS state and the flash card must be read
                    // first; 34 is the other CMOS-related entry.
                    return
                        "Recover data from FLASH (The Flash CARD must be read. The machine is in an after-CMOS status)";
                case 89:
                    return
                        "PAYMENT cannot be cancelled (There is no payment amount to be cancelled)";
                case 90:
                    return "ZERO PAYMENT cannot be cancelled (A zero payment cannot be cancelled)";
                case 91:
                    return "NOT in Payment Mode (The device is not in payment mode)";
                case 92:
                    return "Barcode Data Error (The Barcode Data are not valid)";
                case 93:
                    return "BMP Data Error (The BMP Data are damaged)";
                case 94:
                    return "Clerk index error (Wrong clerk index)";
                case 95:
                    return "Clerk password error (Wrong clerk password)";
                case 96:
                    return "Price Error (Wrong Price)";
                case 97:
                    return "Invalid DM Type (Invalid Discount/Markup Type)";
                case 98:
                    return "DM Index (Wrong Discount/Markup Index)";
                case 99:
                    return "NO MORE SALES (Maximum Number of Sales in Receipt)";
                case 100:
                    return "Battery Error (Battery Li error)";
                case 101:
                    return "Clerk access problem (Access Denied for current clerk)";
                case 102:
                    return "Baud Rate (Wrong Baud Rate)";
                case 103:
                    return "Qty Error (Quantity error)";
                case 104:
                    return "In Ticket (After Ticket Discount)";
                case 105:
                    return "Inactive Ticket (The ticket is inactive)";
                case 106:
                    return "DM Limit (Discount/Markup limit error)";
                case 107:
                    return "Blank Description (Blank Description is not allowed)";
                case 108:
                    return "Barcode Error (Error in barcode)";
                case 109:
                    return "Negative Receipt Total (The receipt cannot close, negative total)";
                case 110:
                    return "Client Index Error (Wrong Client index)";
                case 111:
                    return "Client not found (Wrong Client code)";
                case 112:
                    return "Payment no change (This Payment type cannot give change)";
                case 113:
                    return "Insert Payment amount (Must insert amount for payment)";
                case 114:
                    return "Same Header (The header is same with previous)";
                case 115:
                    return "In Error (There is an error and must use device keyboard)";
                // 116 and 117 are limits on the receipt total and on daily sales respectively; 125
                // reports an amount out of range in general.
                case 116:
                    return "Receipt Limit (Total of receipt exceed the limit)";
                case 117:
                    return "Day Limit (Daily total sales exceed the limit)";
                case 118:
                    return
                        "Fiscal Communication Error (There is a problem with fiscal communication)";
                case 119:
                    return "NAND FULL (NAND memory is full)";
                case 120:
                    return "AFM Error (Wrong AFM)";
                case 121:
                    return "Empty EJ (The Electronic Journal is empty)";
                case 122:
                    return "Invalid IP (Invalid IP Address)";
                case 123:
                    return "Invalid Refund (Refund is not allowed)";
                case 124:
                    return "Invalid Void (Void is not allowed)";
                case 125:
                    return "Amount limit (Out of range amount)";
                case 126:
                    return "Empty Header (The header must have at least 1 line)";
                case 127:
                    return "Inactive Clerk (Clerk is inactive)";
                case 128:
                    return "No transactions (There are not daily transactions)";
                case 129:
                    return "Program AFM (You must program AFM)";
                case 130:
                    return "Unformatted SD (Format SD fail, SD is unformatted)";
                case 131:
                    return "Time Error (Wrong Time)";
                case 132:
                    return "Call Technician (You must call Technician)";
                case 133:
                    return "Open EJ file (Cannot open EJ file)";
                case 134:
                    return "Write EJ file (Cannot write EJ file)";
                case 135:
                    return "Read EJ file (Cannot read EJ file)";
                case 136:
                    return "AES Code (Wrong AES Code)";
                case 137:
                    return "Wrong Coupon (Wrong Coupon Index/Barcode)";
                case 138:
                    return "Ethernet Communication (Error in Ethernet communication)";
                case 139:
                    return "Upload GSIS (Error while upload files in GSIS)";
                case 140:
                    return "Delete Daily Folders (Waiting to delete Daily files)";
                // 141 and 164 tell the caller to send the same command again, so for these codes
                // the text itself directs a resend of the identical request.
                case 141:
                    return
                        "WARNING before the change of INVOICE’s “ROW” (Send the same command again.)";
                case 142:
                    return "Cannot change Header (in FM) (Try again)";
                case 143:
                    return
                        "Clock’s synchronization with GSIS (Wait the end of synchronization)";
                case 144:
                    return
                        "SD Disconnection (You must check if SD is inserted to the internal board.)";
                case 145:
                    return
                        "Wrong or does not exist activation code (Insert the activation code)";
                case 146:
                    return
                        "Busy in GSIS communication (Wait the end of GSIS communication)";
                case 147:
                    return "Wrong Code (Insert the correct code)";
                case 148:
                    return
                        "Cannot open SD File (Power off and power on the device. If the error persists then you must call the technician.)";
                case 149:
                    return
                        "Cannot Write SD File (Power off and power on the device. If the error persists then you must call the technician.)";
                case 150:
                    return "Same GSIS AES Key (None.)";
                // 151 to 154, 175, 184 and 195 all return "Reserved ()", so a message string
                // cannot be turned back into a single code.
                case 151:
                    return "Reserved ()";
                case 152:
                    return "Reserved ()";
                case 153:
                    return "Reserved ()";
                case 154:
                    return "Reserved ()";
                case 155:
                    return "Wrong VAT Exemption Reason ()";
                // 156 to 159 and 178 cover the EFTPOS link. 158 asks the caller to wait while a
                // transaction is in progress, whereas 156 and 157 ask for a check of the
                // connection and a retry.
                case 156:
                    return
                        "EFTPOS Payment Failed (Check the communication with EFTPOS and try again.)";
                case 157:
                    return
                        "EFTPOS Fail to read transactions (Check the communication with EFTPOS and try again.)";
                case 158:
                    return
                        "EFTPOS payment in progress (Wait because an EFTPOS transaction is in progress.)";
                case 159:
                    return
                        "Inactive EFTPOS (You must enable at least one EFTPOS.)";
                case 160:
                    return "Reserved IP Address (This IP is reserved.)";
                case 161:
                    return "FM in pause (FM is in pause status.)";
                case 162:
                    return
                        "Inactive GSIS send (You need to enable the GSIS communication.)";
                case 163:
                    return
                        "Fail to set FM in pause (Try again after check the ethernet connection and the GSIS settings first.)";
                case 164:
                    return
                        "Wait to confirm before proceed and set the FM in pause (Send CMD ‘w’ again with confirmation parameter.)";
                // 165 reports a receipt with a zero total; the text names registering a sale or
                // cancelling the receipt as the way out.
                case 165:
                    return
                        "Receipt zero total (Register at least one sale or cancel the receipt.)";
                // 166 lists the accepted sale types inline: 0=Product, 1=Merchandise, 2=Services.
                case 166:
                    return
                        "Wrong type of sale (Send sales CMD again, but select among choices 0=Product, 1=Merchandise, 2=Services)";
                case 167:
                    return "Wrong company category (The company category is wrong)";
                case 168:
                    return "Not open day (There are no daily receipts)";
                case 169:
                    return
                        "Fee category is inactive (Need to set the preferred Fee category first)";
                // 170 to 177, 191 and 196 relate to tables. 170 and 171 are opposite states,
                // tables still open versus the table closed, in the same way as the receipt pair
                // at 64 and 65.
                case 170:
                    return "Open Table (There are open tables, close tables first)";
                case 171:
                    return "Close Table (The table is closed, open one table first)";
                case 172:
                    return "Abort by User ()";
                case 173:
                    return "Close Table failure ()";
                case 174:
                    return
                        "Info of transaction lines available for transfer between tables (Raed the information of transaction lines)";
                case 175:
                    return "Reserved ()";
                case 176:
                    return "Closure of a Table is in progress ()";
                case 177:
                    return
                        "No more lines available for transfer between tables ()";
                case 178:
                    return
                        "Wrong EFTPOS transaction type (The requested EFTPOS transaction type is disabled, must enable it first)";
                case 179:
                    return "Not valid GSIS AES Key (Get GSIS AES Key)";
                case 180:
                    return "This command not supported ()";
                case 181:
                    return
                        "The license is expired (Call Technician if you need to renew your license)";
                case 182:
                    return "The SD is full (Call the technician)";
                case 183:
                    return
                        "The SD need to be formatted (Power off/on and if the error exists call the technician)";
                case 184:
                    return "Reserved ()";
                case 185:
                    return
                        "Wrong PLU code or index (Try again with another PLU code/index)";
                case 186:
                    return "Closed Receipt (Open a receipt first)";
                case 187:
                    return "Zero D/M amount (Insert D/M amount > 0.00)";
                case 188:
                    return "FM is blank (The FM has no records)";
                case 189:
                    return "Cannot open SD file (Power off/on device)";
                case 190:
                    return
                        "Device is unregistered (Call Technician if you need to enable a license)";
                case 191:
                    return "The table is not active (Activate the table)";
                case 192:
                    return "The SD is disconnected (Call Technician)";
                case 193:
                    return
                        "External printer is disabled (Enable external printer)";
                case 194:
                    return
                        "External printer connection error (Check the connection)";
                case 195:
                    return "Reserved ()";
                case 196:
                    return "Table is in wrong state ()";
                case 197:
                    return "Unauthorized (Use current username/password)";
                case 198:
                    return "Wait FW Upgrade Confirmation ()";
                case 199:
                    return "Not send 10 Z to GSIS ()";
                // From 200 to 209 the entries mostly concern tokens, EFTPOS session data and JSON
                // parsing. Each one ends in an empty "()" with no suggested action.
                case 200:
                    return "Wrong Amount (Not valid for this token) ()";
                case 201:
                    return
                        "Wrong Document Type (Not valid for this token) ()";
                case 202:
                    return "Not found tokens ()";
                case 203:
                    return "Wrong EFTPOS POL Type ()";
                case 204:
                    return "No EFTPPOS SessionKey ()";
                case 205:
                    return "Wrong UID ()";
                case 206:
                    return "Not valid EFTPOS Payment Result data ()";
                case 207:
                    return "Wrong Token information ()";
                case 208:
                    return "Pending Tokens exists ()";
                case 209:
                    return "Cannot parse JSON ()";
                // Catches 21, 0, negatives and anything above 209. Because the other tables return
                // the same text, a caller that needs to know the source must keep both the code
                // and which table it used.
                default:
                    return "Αγνωστο σφάλμα ανάγνωσης";
            }
        }
    }
}
