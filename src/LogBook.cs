using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps one integer series per DataType and appends one value to each series on every calendar
/// pre-tick. The series are saved as a map from enum name to list.
/// </summary>
public class LogBook : MonoBehaviour,IProfileData {
    public enum DataType {
        cash,
        fans,
        debt,
        networth
    }

    private Dictionary<DataType, LogBookDataSet> dataSets;

    public string SaveDataKey {
        get { return "LogBook"; }
    }

    void Awake() {
        CleanDataSets();
        ProfileManager.AddProfileData(this);
    }
    void Start() {
        Calendar.Instance.PreTick += AddLogEntry;

    }

    public void ResetProfileData() {
        CleanDataSets();
    }

    /// <summary>
    /// Gets the current value.
    /// </summary>
    /// <returns>The current value.</returns>
    /// <param name="dataType">Data type.</param>
    public int GetCurrentValue(DataType dataType) {
        // Every value is truncated to int. Debt truncates each loan's value before summing it, so
        // fractions are lost per loan. Fans are summed over every town.
        switch (dataType) {
            case DataType.cash:
                return (int) Player.Instance.bank.Cash;
            case DataType.fans:
                int fans = 0;
                Player.Instance.map.GameMap.ForEach(x => fans += x.Fans);
                return fans;
            case DataType.debt:
                int debt = 0;
                Player.Instance.bank.HeldLoans.ForEach(x => debt += (int)x.CurrentValue);
                return debt;
            case DataType.networth:
                return (int) Player.Instance.bank.NetWorth;
            default:
                Debug.LogError("Logbook: cannot GetCurrentValue: Unknown data type " + dataType);
                return 0;
        }
    }

    /// <summary>
    /// Gets the data.
    /// </summary>
    /// <returns>The data.</returns>
    /// <param name="dataType">Data type.</param>
    public List<Vector2> GetData(DataType dataType) {
        if (!dataSets.ContainsKey(dataType)) {
            Debug.LogError("LogBook cannot GetData: Unknown data type " + dataType);
            return new List<Vector2>();
        }

        return GetData(dataType, 0, dataSets[dataType].Count);
    }

    /// <summary>
    /// Gets the data given a start index and length. Treated like C# lists and arrays where 0 is the first
    /// index and count - 1 is the last index.
    /// </summary>
    /// <returns>The data.</returns>
    /// <param name="dataType">Data type. The type of data being graphed</param>
    /// <param name="startIndex">Start index. The index (0 based) to start getting data from.</param>
    /// <param name="length">Length. The number of Vector2s to get starting at the start index.</param>
    public List<Vector2> GetData(DataType dataType, int startIndex, int length) {
        if (!dataSets.ContainsKey(dataType)) {
            Debug.LogError("LogBook cannot GetData: Unknown data type " + dataType);
            return new List<Vector2>();
        }

        var dataSet = dataSets[dataType];
        // Clamps the start into 0..Count-1, using 0 when the set is empty. The length is then cut
        // so the range stays in bounds. With Count 5, start 7 and length 3, this gives start 4 and
        // length 1. An empty set always gives an empty list.
        if (startIndex < 0) {
            startIndex = 0;
        } else if (startIndex >= dataSet.Count) {
            startIndex = Mathf.Max(0, dataSet.Count - 1);
        }

        if (length < 0) {
            length = 0;
        } else if (startIndex + length > dataSet.Count) {
            length = dataSet.Count - startIndex;
        }

        var data = new List<Vector2>(length);
        for (int i = 0; i < length; i++) {
            int index = startIndex + i;
            // x is the entry index, not a calendar week number.
            data.Add(new Vector2(index, dataSet[index]));
        }

        return data;
    }

    /// <summary>
    /// Callback that adds a log entry at each week. Register it with the calendar.
    /// </summary>
    private bool AddLogEntry(Calendar c) {
        Debug.Log("Creating weekly report for week " + c.Week);
        // Appending to every set on each call keeps all series the same length.
        foreach (var dataSet in dataSets) {
            dataSet.Value.Add(GetCurrentValue(dataSet.Key));
        }

        return false;
    }

    /// <summary>
    /// Cleans and rebuilds the datasets.
    /// </summary>
    private void CleanDataSets() {
        // One set per enum value, so a new DataType member gets a series automatically.
        dataSets = new Dictionary<DataType, LogBookDataSet>();
        foreach (DataType type in Enum.GetValues(typeof (DataType))) {
            dataSets[type] = new LogBookDataSet();
        }
    }

    public object CollectSaveData() {
        Dictionary<string, object> jsonObject = new Dictionary<string, object>();
        foreach (var dataSet in dataSets) {
            // Keys are enum names, so renaming a DataType member stops older saves from loading
            // that series.
            jsonObject[dataSet.Key.ToString()] = dataSet.Value.ToJson();
        }

        return jsonObject;
    }

    public void ReadSaveData(object jsonObject) {
        CleanDataSets();
        var data = jsonObject as Dictionary<string, object>;
        foreach (DataType type in Enum.GetValues(typeof (DataType))) {
            // Every current enum name must be present in the saved data, or the dictionary lookup
            // throws.
            dataSets[type] = LogBookDataSet.FromJson(data[type.ToString()]);
        }
    }
}

public class LogBookDataSet {
    private List<int> values = new List<int>();

    public int Count {
        get { return this.values.Count; }
    }

    public int this[int index] {
        get { return values[index]; }
        set { values[index] = value; }
    }

    public void Add(int value) {
        this.values.Add(value);
    }

    public object ToJson() {
        // Returns the live list itself, not a copy.
        return values;
    }

    public static LogBookDataSet FromJson(object jsonObj) {
        IList<object> values = jsonObj as IList<object>;
        var log = new LogBookDataSet();
        log.values = new List<int>(values.Count);
        foreach (var value in values) {
            log.values.Add(MiniJSON.Json.Int32(value));
        }

        return log;
    }
}
