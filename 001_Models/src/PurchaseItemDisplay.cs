using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Shows each purchase as an item that drops into the slide panel, pauses, then falls out the
/// bottom while the bag icon bounces.
/// </summary>
public class PurchaseItemDisplay : MonoBehaviour
{
    public RectTransform slideRangePanel; // The panel within which items will slide
    public GameObject purchaseItemPrefab; // The prefab for the purchased item
    public GameObject bagIcon; // The bag icon object
    public float slideDuration = 1.0f; // Duration for sliding animation
    public float displayDuration = 2.0f; // Duration to stay visible before disappearing
    public float fadeDuration = 0.5f; // Duration for fade-in effect
    public float shakeDuration = 1.0f; // Duration for shaking effect
    public float shakeMagnitude = 20f; // Magnitude of the shake effect
    public float itemSpacing = 50f; // Spacing between items

    public void ShowPurchasedItems(List<GoodsInventory.InventoryGoodsData> items)
    {
        // Combine items with the same ID
        Dictionary<int, GoodsInventory.InventoryGoodsData> combinedItems = new Dictionary<int, GoodsInventory.InventoryGoodsData>();
        foreach (var i in items)
        {
            if (combinedItems.ContainsKey(i.id))
            {
                // Merging adds to the first entry passed in for that id, so the caller's object
                // has its quantity changed.
                combinedItems[i.id].quantity += i.quantity;
            }
            else
            {
                combinedItems[i.id] = i;
            }
        }

        // Calculate the screen bottom position
        float screenBottomYPosition = GetScreenBottomYPosition();

        int index = 0;
        // Dictionary order is not guaranteed, so which item gets the lowest slot is not fixed;
        // each later item sits itemSpacing higher, e.g. the third at bottom + 100.
        foreach (var i in combinedItems.Values)
        {
            // Instantiate the prefab and set its parent to slideRangePanel
            GameObject itemDrop = Instantiate(purchaseItemPrefab, slideRangePanel);

            // Find the child objects
            TMP_Text itemText = itemDrop.transform.Find("ItemText").GetComponent<TMP_Text>();
            Image itemIconImage = itemDrop.transform.Find("ItemIcon").GetComponent<Image>();

            // Set item details
            itemText.text = i.quantity > 1 ? $"{i.name} x{i.quantity}" : i.name;
            // Load the sprite from Resources/Sprites
            itemIconImage.sprite = Resources.Load<Sprite>("Sprites/" + i.sprite);
            // Initially set alpha to 0 for fade-in effect
            itemIconImage.color = new Color(itemIconImage.color.r, itemIconImage.color.g, itemIconImage.color.b, 0);

            // Set the pivot to the center to ensure the object is aligned correctly
            RectTransform itemDropRectTransform = itemDrop.GetComponent<RectTransform>();
            // The pivot is forced to the centre so the anchored positions below place the item's
            // middle.
            itemDropRectTransform.pivot = new Vector2(0.5f, 0.5f);

            // Calculate the y offset based on the item's index
            float offset = index * itemSpacing;


            // Start the slide-in and slide-out animation
            StartCoroutine(SlideInAndOut(itemDropRectTransform, itemIconImage, screenBottomYPosition + offset));
            index++;
        }
    }

    /// <summary>
    /// Each item runs its own copy, so the bag is shown and bounced once per item and hidden by
    /// whichever item finishes first.
    /// </summary>
    private IEnumerator SlideInAndOut(RectTransform itemDropRectTransform, Image itemIconImage, float yOffset)
    {
        RectTransform slideRangeRectTransform = slideRangePanel.GetComponentInParent<RectTransform>();
        Vector2 center = new Vector2(slideRangeRectTransform.rect.width / 2, yOffset);

        Vector2 inPosition = new Vector2(center.x, slideRangeRectTransform.rect.height);
        Vector2 pausePosition = new Vector2(center.x, yOffset);
        // Sets the item fully below the panel: half the panel height plus half the item height
        // under the anchor.
        Vector2 outPosition = new Vector2(center.x, -slideRangeRectTransform.rect.height / 2 - itemDropRectTransform.rect.height / 2);

        // Set initial position
        itemDropRectTransform.anchoredPosition = inPosition;

        // Start fade-in effect
        StartCoroutine(FadeIn(itemIconImage, fadeDuration));

        // Show the bag icon
        bagIcon.SetActive(true);

        // Start bouncing effect for the bag icon
        RectTransform bagIconRectTransform = bagIcon.GetComponent<RectTransform>();
        StartCoroutine(Bounce(bagIconRectTransform, shakeDuration, shakeMagnitude));

        // Slide with easing into the pause position
        yield return StartCoroutine(Slide(itemDropRectTransform, inPosition, pausePosition, slideDuration, EaseInQuad));

        // Wait for a set time
        yield return new WaitForSeconds(displayDuration);

        // Slide with easing out of the bottom
        yield return StartCoroutine(Slide(itemDropRectTransform, pausePosition, outPosition, slideDuration, EaseInQuad));

        // Destroy the object
        Destroy(itemDropRectTransform.gameObject);

        // Hide the bag icon
        bagIcon.SetActive(false);
    }

    private IEnumerator Slide(RectTransform rectTransform, Vector2 from, Vector2 to, float duration, Func<float, float> easingFunction)
    {
        float elapsedTime = 0.0f;

        // A zero or negative duration skips the loop and snaps straight to the end position.
        while (elapsedTime < duration)
        {
            float t = elapsedTime / duration;
            t = easingFunction(t);
            rectTransform.anchoredPosition = Vector2.Lerp(from, to, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to the target because the last frame usually stops short of t = 1.
        rectTransform.anchoredPosition = to;
    }

    /// <summary>
    /// Starts slow and speeds up, e.g. t = 0.5 gives 0.25 of the distance.
    /// </summary>
    private float EaseInQuad(float t)
    {
        return t * t;
    }

    private IEnumerator FadeIn(Image image, float duration)
    {
        float elapsedTime = 0.0f;
        Color color = image.color;

        while (elapsedTime < duration)
        {
            color.a = Mathf.Lerp(0f, 1f, elapsedTime / duration);
            image.color = color;
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        color.a = 1f;
        image.color = color;
    }

    private IEnumerator Bounce(RectTransform rectTransform, float duration, float magnitude)
    {
        Vector3 originalPosition = rectTransform.localPosition;
        float elapsedTime = 0.0f;

        while (elapsedTime < duration)
        {
            // Half a sine wave: the offset rises to magnitude at the midpoint and is back at 0 at
            // the end.
            float yOffset = Mathf.Sin(elapsedTime / duration * Mathf.PI) * magnitude;
            rectTransform.localPosition = originalPosition + new Vector3(0, yOffset, 0);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        rectTransform.localPosition = originalPosition;
    }

    /// <summary>
    /// Returns a world-space y while the caller uses it as an anchored UI position; gives 0 when
    /// there is no main camera.
    /// </summary>
    private float GetScreenBottomYPosition()
    {
        Camera mainCamera = Camera.main;
        if (mainCamera != null)
        {
            // Calculate the world position at the bottom of the screen
            return mainCamera.ScreenToWorldPoint(new Vector3(0, 0, mainCamera.nearClipPlane)).y;
        }
        return 0f;
    }
}
