/*
 * Fills a province header in the campaigns list with that province's display name.
 */
using UnityEngine;
using UnityEngine.UI;
public class CurrentAdCampaignHeader : MonoBehaviour
{
    public Text ProvinceNameText;

    public void Init(Map.ProvinceNames province)
    {
        ProvinceNameText.text = Map.PrettyProvinceName(province);
       
    }

}
