/// <summary>
/// A panel listing MerchTypePanel rows, at most one of them with its detail panel open.
/// </summary>
public interface IMerchTypePanelContainer
{
    void ToggleOpenDetailPanel(MerchTypePanel toggledPanel);
}
