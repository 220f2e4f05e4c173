/*
 * Records one signed change to the player's cash, with the cause that produced it and the calendar
 * week it belongs to. The nested ChangeCause table supplies flags that tell other code whether a
 * change is an expense, touches payroll, counts toward credit or is condensed in logs. Changes
 * round-trip through a three-element array in which the cause is stored by its integer id, and in
 * debug builds each new change is checked for a sign that disagrees with its cause.
 */
using MiniJSON;
using UnityEngine;

public class BalanceChange
{
    #region Constructor
    public BalanceChange(float change, ChangeCause cause, string description = null, int week = -1)
    {
        Change = change;
        Cause = cause;
		// A week of -1 is the default marker, so omitting the argument stamps the change with the
		// calendar's current week; any other value, including other negatives, is kept as given.
		Week = (week == -1) ? Calendar.Instance.Week : week;
        Description = description;
        
        if (Debug.isDebugBuild)
        {
            Validate();
        }
    }
	#endregion

    #region Public Properties
    public float Change { get; private set; }
    public int Week { get; private set; }

    public ChangeCause Cause { get; private set; }
    
    public string Description
    {
        // A null description falls back to the cause's Type label, so a Payroll change with no
        // text reads "Payroll".
        get { return description ?? DefaultDescription; }
        private set { description = value; }
    }
    #endregion

    #region Private Properties
    private string description;
    private string DefaultDescription
    {
        get
        {
            return Cause.Type;
        }
    }
    #endregion

    #region Static Methods
    /// <summary>
    /// Expects the array ToJson writes: element 0 the amount, 1 the cause id, 2 the description or
    /// null. The week is not in that array, so the rebuilt change takes the calendar's current
    /// week, and it is validated again in debug builds.
    /// </summary>
    public static BalanceChange FromJson(object jsonObj)
    {
		var jsonData = jsonObj as System.Collections.Generic.IList<object>;

		BalanceChange balanceChange = new BalanceChange(
			Json.Single(jsonData[0]),
			ChangeCause.FromId(Json.Int32(jsonData[1])),
			(string)jsonData[2]);

        return balanceChange;
    }

	#endregion
    #region Public Methods
    public object ToJson()
    {
        // Writes the raw field rather than the property, so a change that fell back to its cause
        // label saves null and keeps falling back after loading.
        return new object[] { Change, Cause.Id, description };
    }
    #endregion

    #region Private Methods
    
    private void Validate()
    {
        // Expense causes expect a negative or zero change and all others a positive or zero one,
        // so zero never warns; -50 with Travel passes, while +50 with Travel logs a warning and
        // pauses the editor.
        bool expectsNegative = Cause.IsExpense;

        if ((expectsNegative && Change > 0) || (!expectsNegative && Change < 0))
        {
            Debug.LogWarning("Abnormal balance change (sign mismatch to change cause) " 
                             + "Value: " + Change + " Description: " + Description);
            Debug.Break();
        }
    }
    #endregion

    #region BalanceChange Types
    public class ChangeCause
    {
        /// <summary>
        /// Each entry's id equals its array index, which FromId relies on. Flags are, in order,
        /// IsExpense, AffectsPayroll, AffectsCredit and CondenseLogs; Loan Taken is the only cause
        /// that leaves credit alone, and Merch Sales the only one with CondenseLogs set.
        /// </summary>
        static ChangeCause[] causes =
        {
            new ChangeCause(0,  "Loan Payment",     true, false, true, false),
            new ChangeCause(1,  "Travel Costs",     true, true, true, false),
            new ChangeCause(2,  "Venue Booking",    true, true, true, false),
            new ChangeCause(3,  "Merch Purchase",   true, true, true, false),
            new ChangeCause(4,  "Payroll",          true, false, true, false),

            new ChangeCause(5,  "Merch Sales",      false, true, true, true),
            new ChangeCause(6,  "Ticket Sales",     false, true, true, false),
            new ChangeCause(7,  "Venue Payout",     false, true, true, false),
            new ChangeCause(8,  "Loan Taken",       false, false, false, false),
			new ChangeCause(9,  "Gear Purchase",    true, false, true, false),
			new ChangeCause(10, "Advertising Bought", true, false, true, false),
		    new ChangeCause(11, "Recorded A Single", true, false, true, false),
            new ChangeCause(12, "Cheating", false, false, true, false),
			new ChangeCause(13, "Moving Hometown",   true, false, true, false),
        };
        
        /// <summary>
        /// Static initializers run in textual order, so the array is filled before these fields
        /// read from it.
        /// </summary>
        public static ChangeCause LoanPayment = causes[0];
        public static ChangeCause Travel = causes[1];
        public static ChangeCause VenueBooking = causes[2];
        public static ChangeCause MerchPurchase = causes[3];
        public static ChangeCause Payroll = causes[4];

        public static ChangeCause MerchSales = causes[5];
        public static ChangeCause TicketSales = causes[6];
        public static ChangeCause VenuePayout = causes[7];
        public static ChangeCause LoanTaken = causes[8];
        public static ChangeCause GearPurchase = causes[9];
        public static ChangeCause Advertising = causes[10];
		public static ChangeCause SongRecording = causes[11];
        public static ChangeCause Cheating = causes[12];
		public static ChangeCause MovingHometown = causes[13];

        public static ChangeCause FromId(int id)
        {
            // Indexes the table directly, so an id outside 0 to 13 throws
            // IndexOutOfRangeException.
            return causes[id];
        }

        public int Id { get; private set; }
        public string Type { get; private set; }
        public bool IsExpense { get; private set; }
        public bool AffectsPayroll { get; private set; }
        public bool AffectsCredit { get; private set; }
        public bool CondenseLogs { get; private set; }

        private ChangeCause(int id, string type, bool isExpense, bool affectsPayroll, bool affectsCredit, bool condenseLogs)
        {
            Id = id;
            Type = type;
            IsExpense = isExpense;
            AffectsPayroll = affectsPayroll;
            AffectsCredit = affectsCredit;
            CondenseLogs = condenseLogs;
        }
    }
    #endregion
}
