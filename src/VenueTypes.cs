using System.Collections.Generic;

/// <summary>
/// Asset listing every venue type.
/// </summary>
public class VenueTypes : ScriptableSingleton<VenueTypes>
{
    public List<VenueType> Types = new List<VenueType>();
}
