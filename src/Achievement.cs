/// <summary>
/// Holds one achievement's display string, image category, save key and a CheckUnlocked value with
/// an optional integer parameter; CachedUnlockedValue is left false by the constructor.
/// </summary>
public class Achievement {
    public enum ImageType { Advertising, Cities, Fans, Money, Music, Swag, Touring }

    public ImageType imageType;

    public string DisplayString;
    public int OptionalDelegateParam;
    public CheckUnlocked checkUnlockedFunc;
    public bool CachedUnlockedValue;
    public string SaveKey;

    public Achievement(string key,string displayString, int delegateParam, CheckUnlocked d,ImageType type){
        this.DisplayString = displayString;
        this.OptionalDelegateParam = delegateParam;
        this.checkUnlockedFunc = d;
        this.SaveKey = key;
        imageType = type;
    }


}
