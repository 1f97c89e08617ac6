using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrambles a graphics mask by randomly swapping it's sprite between templates which are made at start from the 
/// original. Currently also controls the slant
/// </summary>
public class UIMaskScrambler : MonoBehaviour
{
    /// <summary>
    /// The offset is a fraction of the sprite's width, so 0.3 on a 100 pixel wide sprite lets each
    /// edge move inward by up to 30 pixels.
    /// </summary>
    [SerializeField] private float m_maxSpritePixelOffsetX = 0.3f;		//as percentage of pixels
    [SerializeField] private float m_maxSpritePixelOffsetY = 0.3f;		//as percentage of pixels
    /// <summary>
    /// Each frame picks a slant between minus and plus this value.
    /// </summary>
    [SerializeField] public float m_maxSlant = 0.01f;
    [SerializeField] private int m_numSpriteFrames = 10;

    //private
    private Image mask_image;
    private Mask mask_object;
    private List<Sprite> sprites;
    private UISlantScrambler[] slants;
    private bool m_effectActive;

    /// <summary>
    /// Use this for initialization.
    /// Generates sprites which make up the Frames of the UIMask scramble effect.
    /// Total count is stored in m_numSpriteFrames. Each is slightly offset within the range given 
    /// to the values above.
    /// </summary>
    private void Start()
    {
        // An Enable or Disable before Unity's own Start has already run this setup.
        if (mask_image != null)
        {
            return;
        }
        mask_image = GetComponent<Image>();
        mask_object = GetComponent<Mask>();
        sprites = new List<Sprite>();
        // Slant scramblers on this object and its children are collected once here; ones added
        // later are not driven.
        slants = GetComponentsInChildren<UISlantScrambler>(gameObject);
        Texture2D texture = mask_image.mainTexture as Texture2D;
        // Every frame template is built once at start, so changing m_numSpriteFrames later has no
        // effect until Start runs again.
        for (int t = 0; t < m_numSpriteFrames; ++t)
        {
            // Copy the Spritesheet rect and pivot
            Rect textureRect = mask_image.sprite.rect;
            Vector2 spritePivot = mask_image.sprite.pivot;
            // This is the sprite's width in pixels, not a coordinate; the random edges below are
            // measured from the sprite's own edges in the texture.
            float width = (mask_image.sprite.rect.xMax - mask_image.sprite.rect.xMin);
            textureRect.xMin += Random.Range(0.0f, width * m_maxSpritePixelOffsetX);                  //the lower limit of the x pixels
            // The upper edge is chosen between (1 - offset) of the width past the left edge and the
            // original xMax, so a sprite 100 pixels wide at x = 0 gives a value between 70 and 100.
            textureRect.xMax = Random.Range(mask_image.sprite.rect.xMin + width * (1.0f - m_maxSpritePixelOffsetX), textureRect.xMax);	//the upper limit of the x pixels
            float height = (mask_image.sprite.rect.yMax - mask_image.sprite.rect.yMin);
            textureRect.yMin += Random.Range(0.0f, height * m_maxSpritePixelOffsetY);
            textureRect.yMax = Random.Range(mask_image.sprite.rect.yMin + height * (1.0f - m_maxSpritePixelOffsetY), textureRect.yMax);
            // All frames share the original pivot, so trimming the rect shifts the visible mask
            // rather than shrinking it around its centre.
            Sprite spriteFrame = Sprite.Create(texture, textureRect, spritePivot);
            sprites.Add(spriteFrame);
        }

        //by default we are off!
        Disable();

  }

    public void Reset()
    {
        Disable();
    }

    private void OnDestroy()
    {
        if (sprites != null)
        {
            sprites.ForEach(Destroy);
        }
    }


    public void Enable()
    {
        // Check if we have been initialized yet
        if (mask_image == null)
        {
            // Enable may be called before Start has run; this runs setup first so the sprite list
            // and slant array exist.
            Start();
        }

        m_effectActive = true;
        mask_image.enabled = true;
        mask_object.enabled = true;
        foreach (UISlantScrambler slant in slants)
        {
            slant.enabled = true;
        }
    }

    public void Disable()
    {
        // Check if we have been initialized yet
        if (mask_image == null)
        {
            // Start itself calls Disable, and at that point mask_image is already set, so this
            // does not recurse.
            Start();
        }

        m_effectActive = false;
        mask_image.enabled = false;
        mask_object.enabled = false;
        foreach (UISlantScrambler slant in slants)
        {
            // The slant is zeroed before the scrambler is disabled so the element is left straight
            // instead of frozen at a random tilt.
            slant.SetSlant(0);
            slant.enabled = false;
        }
    }


    /// <summary>
    /// Update is called once per frame.
    /// At each update the Mask Sprite is exchanged for a template, and the slant is
    /// updated in the slant controller pointer. Also sometimes the slant is flipped to 
    /// the opposite direction dependent on the current scale direction
    /// </summary>
    private void Update()
    {
        if (!m_effectActive)
        {
            return;
        }
        //sprite swap
        mask_image.sprite = sprites[Random.Range(0, sprites.Count)];
        //update the slant
        float slant = Random.Range(-m_maxSlant, m_maxSlant);
        // One flip decision is shared by all slant items in a frame so they tilt together.
        bool flip = Random.Range(0, 2) == 0;
        foreach (UISlantScrambler slantItem in slants)
        {
            // A mirrored item (negative x scale) gets the opposite slant so it visually leans the
            // same way as the others.
            float dir = slantItem.transform.localScale.x > 0 ? 1 : -1;
            slantItem.SetSlant(slant * dir, flip);
        }
    }
}
