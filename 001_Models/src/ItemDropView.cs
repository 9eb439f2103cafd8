/*
 * Shows a stack of item-drop notices: ShowItems merges the list by id, spawns one prefab instance
 * per distinct id under slideRangePanel, and starts a SlideInAndOut coroutine for each, all
 * running at once. Each of those coroutines fades its icon in, bounces the bag icon, slides the
 * entry from the panel top to a pause height, waits displayDuration, slides it out and destroys
 * it. Slide, FadeIn and Bounce step once per frame by Time.deltaTime and set their end value after
 * the loop.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemDropView : MonoBehaviour
{
    public RectTransform slideRangePanel; // 논리적인 진입/퇴장 경로를 결정하는 RectTransform
    public GameObject itemDropPrefab;
    public GameObject bagIcon;

    public float slideDuration = 1f; // 슬라이드 지속 시간
    public float displayDuration = 2f; // 아이템 드롭 메시지 표시 시간
    public float fadeDuration = 0.5f; // 페이드-인 지속 시간

    public float shakeDuration = 1f; // 흔들림 지속 시간
    public float shakeMagnitude = 20f; // 흔들림 강도

    public float itemSpacing = 50f; // 아이템 간격

    /// <summary>
    /// Captured in Awake before any bounce moves the icon, so each SlideInAndOut can reset the bag
    /// icon to this spot before starting its bounce.
    /// </summary>
    private Vector3 bagIconOriginalPosition; // BagIcon의 원래 위치

    void Awake()
    {
        bagIconOriginalPosition = bagIcon.transform.localPosition;
    }

    public void ShowItems(List<ItemDrop> items)
    {
        // Duplicate ids are folded into the first ItemDrop seen for that id, and that object's
        // quantity is changed in place: ids 3 (x1), 5 (x2), 3 (x4) give id 3 with quantity 5 and
        // id 5 with quantity 2.
        Dictionary<int, ItemDrop> itemDropDict = new Dictionary<int, ItemDrop>();

        foreach (var item in items)
        {
            if (itemDropDict.ContainsKey(item.id))
            {
                itemDropDict[item.id].quantity += item.quantity;
            }
            else
            {
                itemDropDict[item.id] = item;
            }
        }

        // Each entry pauses itemSpacing higher than the one before: with a base of y and spacing
        // 50, entries 0, 1 and 2 stop at y, y + 50 and y + 100.
        float yOffset = GetScreenBottomYPosition();
        int index = 0;

        foreach (var item in itemDropDict.Values)
        {
            GameObject itemDrop = Instantiate(itemDropPrefab, slideRangePanel); // 부모를 slideRangePanel로 설정
            TMP_Text itemText = itemDrop.transform.Find("ItemText").GetComponent<TMP_Text>();
            Image itemIcon = itemDrop.transform.Find("ItemIcon").GetComponent<Image>();

            // Only stacks above one show a count, so quantity 5 reads "name x5" and quantity 1
            // reads just "name".
            if (item.quantity > 1)
            {
                itemText.text = $"{item.itemData.name} x{item.quantity}";
            }
            else
            {
                itemText.text = $"{item.itemData.name}";
            }
            itemIcon.sprite = Resources.Load<Sprite>("Sprites/" + item.itemData.sprite);

            // 알파값을 0으로 설정하고 페이드-인 시작
            itemIcon.color = new Color(itemIcon.color.r, itemIcon.color.g, itemIcon.color.b, 0f);

            RectTransform itemDropRectTransform = itemDrop.GetComponent<RectTransform>();
            itemDropRectTransform.pivot = new Vector2(0.5f, 0.5f); // Pivot을 중앙으로 설정

            float offset = index * itemSpacing;
            StartCoroutine(SlideInAndOut(itemDropRectTransform, itemIcon, yOffset + offset));
            index++;
        }
    }

    IEnumerator SlideInAndOut(RectTransform itemDropRectTransform, Image itemIconImage, float yOffset)
    {
        // GetComponentInParent checks the object itself first, so this is slideRangePanel's own
        // rect. For an 800 by 600 panel and a 100-tall entry, the entry starts at (400, 600),
        // pauses at (400, yOffset) and ends at (400, -350).
        RectTransform panelRect = slideRangePanel.GetComponentInParent<RectTransform>();
        Vector2 panelEndPosition = new Vector2(panelRect.rect.width / 2, panelRect.rect.height);
        Vector2 pausePosition = new Vector2(panelRect.rect.width / 2, yOffset);
        Vector2 outPosition = new Vector2(panelRect.rect.width / 2, -panelRect.rect.height / 2 - itemDropRectTransform.rect.height / 2);

        // 초기 위치 설정
        itemDropRectTransform.anchoredPosition = panelEndPosition;

        // 페이드-인 코루틴 시작
        StartCoroutine(FadeIn(itemIconImage, fadeDuration));

        // BagIcon 활성화
        bagIcon.SetActive(true);
        // Every entry's coroutine shows the bag icon, resets its position and starts its own
        // bounce, and each one hides the icon again after destroying its own entry.
        RectTransform bagIconRect = bagIcon.GetComponent<RectTransform>();
        bagIconRect.localPosition = bagIconOriginalPosition;
        StartCoroutine(Bounce(bagIconRect, shakeDuration, shakeMagnitude));

        // SlideIn 시작
        yield return StartCoroutine(Slide(itemDropRectTransform, panelEndPosition, pausePosition, slideDuration, EaseInQuad));

        // 일정 시간 대기
        yield return new WaitForSeconds(displayDuration);

        // SlideOut 시작
        yield return StartCoroutine(Slide(itemDropRectTransform, pausePosition, outPosition, slideDuration, EaseInQuad));

        // 오브젝트 삭제
        Destroy(itemDropRectTransform.gameObject);

        // BagIcon 비활성화
        bagIcon.SetActive(false);
    }

    IEnumerator Slide(RectTransform rectTransform, Vector2 from, Vector2 to, float duration, System.Func<float, float> easingFunction)
    {
        float elapsedTime = 0f;
        while (elapsedTime < duration)
        {
            // t runs from 0 toward 1 but never reaches it inside the loop, so the assignment after
            // the loop lands the rect exactly on the target; a zero duration skips the loop and
            // just snaps.
            float t = elapsedTime / duration;
            t = easingFunction(t);

            rectTransform.anchoredPosition = Vector2.Lerp(from, to, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        rectTransform.anchoredPosition = to;
    }

    /// <summary>
    /// Quadratic ease-in: at half the time t is 0.25, so the motion starts slow and speeds up.
    /// </summary>
    float EaseInQuad(float t)
    {
        return t * t;
    }

    IEnumerator FadeIn(Image image, float duration)
    {
        float elapsedTime = 0f;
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

    /// <summary>
    /// Raises the rect along half a sine wave, peaking at magnitude at the midpoint, then restores
    /// the start position. The bag icon is put back at its original position before each call, so
    /// overlapping calls start from and restore to that.
    /// </summary>
    IEnumerator Bounce(RectTransform rectTransform, float duration, float magnitude)
    {
        Vector3 originalPosition = rectTransform.localPosition;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            float height = Mathf.Sin((elapsedTime / duration) * Mathf.PI) * magnitude;
            rectTransform.localPosition = originalPosition + new Vector3(0f, height, 0f);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        rectTransform.localPosition = originalPosition;
    }

    float GetScreenBottomYPosition()
    {
        Camera mainCamera = Camera.main;
        if (mainCamera != null)
        {
            // World-space y of the screen's lower-left corner at the near clip distance; without a
            // main camera the base height is 0.
            return mainCamera.ScreenToWorldPoint(new Vector3(0, 0, mainCamera.nearClipPlane)).y; // 카메라 아래쪽 화면의 y 위치를 반환
        }
        return 0f; // 기본값 반환
    }
}
