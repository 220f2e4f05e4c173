/*
 * Holds the sprite references that Consultant picks between.
 */
using UnityEngine;

public class ConsultantAvatars : MonoBehaviour
{
	public Sprite FemaleImage;
	public Sprite MaleImage;
	public Sprite AndrogynousImage;
	
	public Sprite LargeFemaleImage;
	public Sprite LargeMaleImage;
	public Sprite LargeAndrogynousImage;
}
