/// <summary>
/// A part of the player's profile that ProfileManager saves under SaveDataKey.
/// </summary>
public interface IProfileData
{
    string SaveDataKey { get; }
    object CollectSaveData();
    void ReadSaveData(object jsonObject);
    void ResetProfileData();
}
