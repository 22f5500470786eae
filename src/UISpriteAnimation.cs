using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISpriteAnimation : MonoBehaviour
{
    public Image Image;
    public Sprite[] SpriteArray;
    public float Speed = 0.02f;
    public bool Loop = true;
    public bool DisableOnFinish;

    // Other Variables
    private int spriteIndex;
    private Coroutine coroutine;


    private void OnEnable()
    {
        // Let's start at the beginning
        this.spriteIndex = 0;
        this.coroutine = StartCoroutine(this.updateSprite());
    }

    private void OnDisable()
    {
        // The field always holds the newest chained coroutine, so this stops the running one.
        StopCoroutine(this.coroutine);
    }


    private IEnumerator updateSprite()
    {
        // Speed is seconds per frame; 0.02 gives 50 frames per second.
        yield return new WaitForSeconds(this.Speed);

        // Increase the spriteIndex until we have hit the last indexed sprite
        Helpers.Increase(ref this.spriteIndex, this.SpriteArray.Length - 1);

        // If we are at the last index and Loop is false, then finish and don't iterate.
        if (this.spriteIndex == 0 && !this.Loop)
        {
            if (this.DisableOnFinish) this.gameObject.SetActive(false); 
            yield break;
        }

        // Set to the next sprite
        this.Image.sprite = this.SpriteArray[this.spriteIndex];

        // Recursion!
        this.coroutine = StartCoroutine(this.updateSprite());
    }
}
