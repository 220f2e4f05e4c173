using System;

public static class GreatCircleMath
{
    /// <summary>
    /// Distance along the sphere's surface between two points given in radians, in the unit of
    /// radius.
    /// </summary>
    public static float HaversineDistance(float lat1, float lon1, float lat2, float lon2, float radius)
    {
        double sinLat = Math.Sin((lat2 - lat1) / 2.0);
        double sinLon = Math.Sin((lon2 - lon1) / 2.0);
        double a = sinLat * sinLat + Math.Cos(lat1) * Math.Cos(lat2) * sinLon * sinLon;
        return (float)(2.0 * radius * Math.Asin(Math.Min(1.0, Math.Sqrt(a))));
    }
}
