/*
 * Keeps the world-map UI in step with the camera and the saved progress. Every frame it copies
 * unlock flags from WorldProgressData onto the world selector and onto each world's stage
 * elements, then forces the first world and the first stage of worlds 0–4 open. It shows only the
 * Follow3DObjectUI, click detector and Bezier curve whose index matches the camera's current
 * plane, and hides all of them in the distant view, reacting to OnTargetPlaneChanged. Clicks
 * reported by detectors become a world-stage key stored in SelectedMapData.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMapUIManager : MonoBehaviour
{
    public WorldMapCameraController worldMapCameraController;
    public WorldSelectorUI worldSelectorUI; // WorldSelectorUI角좆茄절변鑒
    /// <summary>
    /// These lists are matched by index with targetPlanes and with progress worlds.
    /// </summary>
    public List<Follow3DObjectUI> follow3DObjectUIs; // Follow3DObjectUI角좆茄절변鑒
    public List<UIElementClickDetector> uiElementClickDetectors; // UIElementClickDetector角좆茄절변鑒
    public List<BezierCurve> bezierCurves; // BezierCurve셕鑒莉
    public List<Transform> targetPlanes; // BezierCurve셕鑒莉
    public SelectedMapData selectedMapData;
    public WorldProgressData worldProgressData; // 횅땍움똑
    private string currentWorldStage; // 뎠품角돨렀-밟把츰
    public string CurrentWorldStage
    {
        get
        {
            // Even the getter writes into selectedMapData, so reading the property also syncs it.
            selectedMapData.selectedMapDataName = currentWorldStage;
            return currentWorldStage;
        }
        set
        {
            currentWorldStage = value;
            selectedMapData.selectedMapDataName = currentWorldStage; // 蕨벎긴좆긋뻘唐꿨콘
        }
    }
    void Start()
    {
        // 놓迦뺏땍WorldMapCameraController
        foreach (var detector in uiElementClickDetectors)
        {
            // Every detector gets the camera reference before visibility is set.
            detector.worldMapCameraController = worldMapCameraController;
        }

        UpdateUnlockState(); // 놓迦뺏웩彊밑숩榴檄
        // This first pass uses the inspector's targetPlanes; UpdateCurrentState later replaces it
        // with the camera's list. Subscribing afterward means this call is not repeated by the
        // event.
        UpdateUIAndBezierVisibility(worldMapCameraController.IsDistantFocused()); // 놓迦뺏맡뜩쥣UI뵨랙써窟콘
        worldMapCameraController.OnTargetPlaneChanged += UpdateCurrentState; // 땍屢慤숭
        LogCurrentTargetPlaneName(); // 렷랬뒤즈包멩랙혈茶凜
    }

    void Update()
    {
        // Unlock flags are rebuilt every frame, so progress changes appear without any
        // notification.
        UpdateUnlockState(); // 젯쌈속潼뺏웩彊밑숩榴檄
    }

    /// <summary>
    /// 뫘劤濂구슥몰鑒앴，궈憩랙샙慤숭긍陋굽駕景喝 Follow3DObjectUI 돨눈燎斡橄
    /// </summary>
    private void UpdateUnlockState()
    {
        for (int i = 0; i < worldSelectorUI.selectorUIElements.Length; i++)
        {
            // Worlds beyond the progress data's length count as locked.
            bool isUnlocked = i < worldProgressData.worlds.Length && worldProgressData.worlds[i].isUnlocked;
            worldSelectorUI.selectorUIElements[i].isUnlocked = isUnlocked;

            if (i < follow3DObjectUIs.Count)
            {
                var follow3DObjectUI = follow3DObjectUIs[i];
                for (int j = 0; j < follow3DObjectUI.uiElements.Length; j++)
                {
                    bool stageUnlocked = i < worldProgressData.worlds.Length && j < worldProgressData.worlds[i].stages.Length && worldProgressData.worlds[i].stages[j].isUnlocked;
                    follow3DObjectUI.uiElements[j].isUnlocked = stageUnlocked;
                }
            }
        }

        // This runs after the copy so the forced flags win over locked saved data.
        ForceUnlockSpecialStages(); // 싹뇰강薑鹿객혤밟를鑒
    }

    /// <summary>
    /// 앳瀝썩驕강薑멕속돨객혤밟
    /// </summary>
    private void ForceUnlockSpecialStages()
    {
        // 욜櫓렀鍋듐돨무숩1-1 iS 慤숭듐샌빈俚륜눔省댕黎
        if (worldSelectorUI.selectorUIElements.Length > 0)
        {
            worldSelectorUI.selectorUIElements[0].isUnlocked = true; // W1비늑멕속
        }

        // 욜櫓렀痰듐돨volume stage 1 iS 慤숭듐샌빈俚륜눔省댕黎
        int[] volumeWorlds = { 0, 1, 2, 3, 4 }; // w0 ~ W4 角놓迦 WLBB Vol.1 ~ Vol.5
        foreach (int volumeWorld in volumeWorlds)
        {
            if (volumeWorld < follow3DObjectUIs.Count)
            {
                var follow3DObjectUI = follow3DObjectUIs[volumeWorld];
                if (follow3DObjectUI.uiElements.Length > 0)
                {
                    follow3DObjectUI.uiElements[0].isUnlocked = true; // 빈俚륜눔돨鹿객혤밟
                }
            }
        }
    }

    /// <summary>
    /// 뇰랙 WorldSelectorUI 돨듐샌慤숭
    /// </summary>
    /// <param name="selectedElement">啣뻠돨 UI 慤숭</param>
    public void OnUIElementClicked(UIElementClickDetector.ClickableUIElement selectedElement, UIElementClickDetector detector)
    {
        // Both indices are one-based; IndexOf returns -1 when the item is absent, which gives 0.
        // For example, the second detector's third element yields "w2-s03".
        int worldIndex = uiElementClickDetectors.IndexOf(detector) + 1; // 삿혤렀鍋弩痰돨乞多令
        int stageIndex = detector.uiElements.IndexOf(selectedElement) + 1; // 삿혤밟념돨乞多令

        // 뫘劤뎠품경層돨렀-밟
        CurrentWorldStage = $"w{worldIndex}-s{stageIndex:D2}"; // s01, s02
        Debug.Log($"Clicked on World-Stage: {CurrentWorldStage}");

        // 槨탤꼬謳혤돨 UI 慤숭
        foreach (var clickDetector in uiElementClickDetectors)
        {
            if (clickDetector != detector)
            {
                clickDetector.activeElement = null;
            }
            else
            {
                clickDetector.activeElement = selectedElement; // 땍屢薑鞫 activeElement
            }
        }

        // 뫘劤杰唐角삥齡돨 Follow3DObjectUI 뒈暠땍屢薑鞫돨 activeElement
        foreach (var follow3DObjectUI in follow3DObjectUIs)
        {
            follow3DObjectUI.UpdateUIState(selectedElement);
        }
    }

    /// <summary>
    /// 렷랬뎠품돕돨뒤즈혈茶凜츰냔돕왠齡
    /// </summary>
    private void LogCurrentTargetPlaneName()
    {
        Transform currentPlane = worldMapCameraController.GetCurrentTargetPlane();
        if (currentPlane != null)
        {
            Debug.Log($"Current Target Plane: {currentPlane.name}");
        }
        else
        {
            Debug.LogWarning("Current Target Plane is not available.");
        }
    }

    /// <summary>
    /// 뫘劤뎠품榴檄뵨UI角뤠角隔팼喝圈玖
    /// </summary>
    private void UpdateCurrentState()
    {
        if (worldMapCameraController.IsDistantFocused())
        {
            Debug.Log("Distant Focus is active.");
            UpdateUIAndBezierVisibility(true); // 뫘劤 UI 뵨댐劉눔榴檄
        }
        else
        {
            // Planes are copied from the camera here, and only on this branch.
            targetPlanes = worldMapCameraController.targetPlanes;
            UpdateUIAndBezierVisibility(false); // 뫘劤 UI 뵨댐劉눔榴檄
        }
    }

    /// <summary>
    /// 몽앴뺏 UI 릿땡돨렀鍋，뫘劤Follow3DObjectUI，Bezier Curve뵨 UIElementClickDetector돨옵숩頓炬緞륩櫓몰왕，긋盧環릿꼇谿냥돨렀鍋뒤寧UI
    /// </summary>
    private void UpdateUIAndBezierVisibility(bool isDistantFocus)
    {
        if (isDistantFocus)
        {
            // 뎠품角뤠頓炬緞륩
            foreach (var follow3DObjectUI in follow3DObjectUIs)
            {
                follow3DObjectUI.gameObject.SetActive(false);
            }

            foreach (var detector in uiElementClickDetectors)
            {
                detector.enabled = false;
            }

            foreach (var bezierCurve in bezierCurves)
            {
                bezierCurve.gameObject.SetActive(false);
            }
        }
        else
        {
            // 삿혤뎠품렀鍋
            Transform currentPlane = worldMapCameraController.GetCurrentTargetPlane();

            LogCurrentTargetPlaneName(); // 렷랬뎠품돕돨뒤즈혈茶凜츰냔

            if (currentPlane == null)
            {
                Debug.LogWarning("No current target plane available for UI and Bezier curve update.");
                return;
            }

            // 엄땍順귑뵨깁먹 UI 빈꼇谿냥렀鍋
            for (int i = 0; i < targetPlanes.Count; i++)
            {
                bool isVisible = (targetPlanes[i] == currentPlane);
                if (i < follow3DObjectUIs.Count)
                {
                    follow3DObjectUIs[i].gameObject.SetActive(isVisible);
                }
                if (i < uiElementClickDetectors.Count)
                {
                    uiElementClickDetectors[i].enabled = isVisible;
                }
                if (i < bezierCurves.Count)
                {
                    bezierCurves[i].gameObject.SetActive(isVisible);
                }
            }
        }
    }
    void OnDestroy()
    {
        // Unsubscribing stops the camera from calling this destroyed object.
        worldMapCameraController.OnTargetPlaneChanged -= UpdateCurrentState; // 헝돕慤숭
    }
}
