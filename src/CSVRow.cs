/// <summary>
/// One line of a CSV file, split into its fields.
/// </summary>
public class CSVRow
{
    public string[] data;

    public CSVRow(string[] data)
    {
        this.data = data;
    }
}
