/*
 * An asset that bundles a location's title, background, portrait sprite and about text.
 */
using UnityEngine;

public class Location : ScriptableObject {
    public string title;
    public Sprite background;
    public Sprite characterProfile;
    public string aboutText;
}
