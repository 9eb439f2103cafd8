/*
 * On each left mouse press, casts the pointer position against the assigned GraphicRaycaster and
 * logs the name of the first hit, or that nothing was hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIRaycaster : MonoBehaviour
{
    public GraphicRaycaster graphicRaycaster;
    public EventSystem eventSystem;

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) // 左クリック判定
        {
            PointerEventData eventData = new PointerEventData(eventSystem);

            // マウスの位置を設定
            eventData.position = Input.mousePosition;

            // レイキャスト結果を格納するリスト
            List<RaycastResult> results = new List<RaycastResult>();

            // UIに対してレイキャスト
            graphicRaycaster.Raycast(eventData, results);

            // Hits come only from graphics under this raycaster's canvas, and any hits after the
            // first are not logged.
            if (results.Count > 0)
            {
                // 一番手前のオブジェクトを取得
                GameObject firstObject = results[0].gameObject;
                Debug.Log("Clicked on (front-most): " + firstObject.name);
            }
            else
            {
                Debug.Log("No UI elements clicked.");
            }
        }
    }
}
