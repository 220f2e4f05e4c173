/*
 * Pairs a week number with a balance change and round-trips it as a two-element JSON array. The
 * week comes first, and the change is encoded by BalanceChange.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Transaction {
    public int Week;
    public BalanceChange Change;

    public Transaction(int week, BalanceChange change) {
        this.Week = week;
        this.Change = change;
    }

    public static Transaction FromJson(object jsonObject) {
        var data = jsonObject as IList<object>;
        return new Transaction(MiniJSON.Json.Int32(data[0]), BalanceChange.FromJson(data[1]));
    }

    public object ToJson() {
        return new object[] {Week, Change.ToJson()};
    }
}
