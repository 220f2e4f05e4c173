/*
 * A component that tags an object with a province, plus the scale, offset and sprite used for it.
 */
using UnityEngine;

public class ProvinceIdentifier : MonoBehaviour {

    public Map.ProvinceNames name;
    public float scale;
    public Vector2 offset;
    public Sprite sprite;
    
}
