/// <summary>
/// Something the tutorial panel can explain; its texts are the localized TutorialKey + "TutTitle"
/// and + "TutText".
/// </summary>
public interface ITutorialInfo
{
    bool HasTutorialContent { get; }
    string TutorialKey { get; }
    bool TutorialSeen { get; set; }
}
