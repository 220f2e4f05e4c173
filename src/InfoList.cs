using UnityEngine;
using System.Collections.Generic;

/***
 * SCript that proccesses data to be set as an arry of labels
 ***/
public class InfoList : MonoBehaviour
{
    // This class is just essentially a stinrg int pair in order to be sent over the web and used to
    // generate the prefabs.
    // As shown in the start method, its simply list contaning a bunch of pairs, its kind of way to helpseeing 
    // how we might send data over the web should it need be

    // Would also be a good idea to implement this into the code and actually use it as this will give some good insight to
    // how the code would function. If somehting is bad it wont warrent a bug report because this is just a stand alone script
    // meant to help the programmer see some examples.
    
    public GameObject pairPrefab;

    /// <summary>
    /// Public, so Unity serializes it; pairs set in the inspector stay ahead of the ten appended in
    /// Awake.
    /// </summary>
    public List<Pair> pairs = new List<Pair>();  

	// Use this for initialization
	void Awake () 
    {
        // This would create some dummy data of pairs
        for (int i = 0; i < 10; ++i)
        {
            // Appends "string0" to "string9", paired with 0 to 9.
            pairs.Add(new Pair(string.Format("string{0}", i), i));
        }
        // Built once at startup; later changes to the list show up only if UpdatePanel runs again.
        UpdatePanel();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    
    /// <summary>
    /// Creates one child instance per pair under this transform.
    /// </summary>
    private void UpdatePanel()
    {
        // Loop through the list foreach
        // Retrieve the prefab
        // Set the parent as this transform, send it to world space
        // Get the pairprefab component attached to retrieve its values
        // Set the pair and values to taht pair (mostly irrelevant knowledge)

        foreach (Pair pair in pairs)
        {
            GameObject pairGO = Instantiate(pairPrefab);
            // true keeps the instance's world position instead of its prefab-local offsets.
            pairGO.transform.SetParent(transform, true); 

            PairPrefab inst = pairGO.GetComponent<PairPrefab>();

            // An instance without a PairPrefab component is parented but left unfilled.
            if (inst != null)
            {
                inst.PairValue = pair;
                inst.UpdatePanel();
            }
        }
    }
}
/***
 * Just a two property object used to store/send string int pairs. 
 ***/

public class Pair
{
    public string a;
    public int b;

    public Pair(string a, int b)
    {
        this.a = a;
        this.b = b;
    }
}
