using System.Collections.Generic;

/// <summary>
/// The rows of a CSV file, in file order.
/// </summary>
public class CSVData
{
    public List<CSVRow> data = new List<CSVRow>();

    public int Count
    {
        get { return data.Count; }
    }
}
