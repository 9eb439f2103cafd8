/*
 * Shows or hides a panel and an image together when Space is pressed, but only while isF is true.
 * isFTrue and isFFalse switch that gate. Start makes the image opaque, so the first toggle hides
 * both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonActive : MonoBehaviour 
{
    public Image Anime;
    public GameObject Panel;
    public bool isF;

    void Start()
    {
        // Set alpha to be initially visible
        Color color = Anime.color;
        color.a = 1f;
        Anime.color = color;
    }

    public void ToggleActive()
    {
        if(isF == true)
        {
            Color color = Anime.color;
            // Only an alpha of exactly 0 counts as hidden, so any other value makes the next
            // toggle hide.
            if (color.a == 0)
            {
                    Panel.SetActive(true);
                    color.a = 1f;
            }
            else
            {
                    Panel.SetActive(false);
                    color.a = 0f;
            }
            Anime.color = color;
        }
    }
    public void isFTrue()
    {
        isF = true;
    }
    public void isFFalse()
    {
        isF = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            ToggleActive();
        }
    }
}
