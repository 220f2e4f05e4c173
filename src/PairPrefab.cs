using UnityEngine;
using UnityEngine.UI;

/***
 * Script for the prefab attached to manage the prefab and the instance
 ***/

public class PairPrefab : MonoBehaviour
{

    public Text a;
    public Text b;
    public Pair PairValue;

    public void UpdatePanel()
    {
        // Set the text
        // Update it on the panel
        
        if (PairValue != null)
        {
            // The key gets a trailing colon, e.g. "string3:" beside "3".
            a.text = string.Format("{0}:", PairValue.a);
            b.text = string.Format("{0}", PairValue.b);
        }
        else
        {
            // A null pair leaves both texts as they were.
            Debug.LogWarning("PairPrefab.UpdatePanel called with null pair value");
        }
    }
}
