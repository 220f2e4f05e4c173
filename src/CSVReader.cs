using System.IO;

public static class CSVReader
{
    /// <summary>
    /// Reads every line of the file at path, header included, as one row split at commas.
    /// </summary>
    public static CSVData ReadFile(string path)
    {
        CSVData file = new CSVData();
        foreach (string line in File.ReadAllLines(path))
        {
            file.data.Add(new CSVRow(line.Split(',')));
        }
        return file;
    }
}
