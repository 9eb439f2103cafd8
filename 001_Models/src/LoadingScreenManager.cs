/*
 * Shows a loading screen while a scene loads in the background, and animates the loading label as
 * a wave. StartLoading runs LoadSceneAsync, which turns the screen on, starts AnimateLoadingText
 * alongside it, and lets the new scene activate once loading is ready. Both coroutines run on this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreenManager : MonoBehaviour
{
    public GameObject loadingScreen;
    public TMP_Text loadingText;

    private string baseLoadingText = "Loading";
    private float textAnimationInterval = 0.1f;

    /// <summary>
    /// Four base corner positions per character, in character order, captured once so each tick's
    /// offset is applied to the original layout rather than piling up.
    /// </summary>
    private Vector3[] initialPositions;

    private void Start()
    {
        if (loadingScreen == null || loadingText == null)
        {
            Debug.LogError("Loading screen or loading text is not assigned.");
            return;
        }

        loadingScreen.SetActive(false);
    }

    public void StartLoading(string sceneName)
    {
        StartCoroutine(LoadSceneAsync(sceneName));
    }

    IEnumerator LoadSceneAsync(string sceneName)
    {
        loadingScreen.SetActive(true);

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        // Activation is held back so the screen stays up; Unity's progress stops at 0.9 while
        // activation is disallowed, which is why the loop releases it at that point instead of
        // waiting for 1.
        asyncOperation.allowSceneActivation = false;

        StartCoroutine(AnimateLoadingText());

        while (!asyncOperation.isDone)
        {
            if (asyncOperation.progress >= 0.9f)
            {
                asyncOperation.allowSceneActivation = true;
            }

            yield return null;
        }

        loadingScreen.SetActive(false);
    }

    IEnumerator AnimateLoadingText()
    {
        loadingText.text = baseLoadingText; 
        // The mesh must be regenerated for the new text before textInfo's character and vertex
        // data can be read.
        loadingText.ForceMeshUpdate();

        var textInfo = loadingText.textInfo;

        initialPositions = new Vector3[textInfo.characterCount * 4];
        for (int i = 0; i < textInfo.characterCount; i++)
        {
            // Each visible character's four corners are stored as the base positions for the wave.
            var c = textInfo.characterInfo[i];
            for (int j = 0; j < 4 && c.isVisible; j++) initialPositions[i * 4 + j] = textInfo.meshInfo[c.materialReferenceIndex].vertices[c.vertexIndex + j];
        }

        while (true)
        {
            for (int i = 0; i < textInfo.characterCount; i++)
            {
                var charInfo = textInfo.characterInfo[i];

                if (!charInfo.isVisible) continue;

                // The amplitude is 10 units and each character lags its left neighbour by 0.1
                // radians, e.g. at Time.time 0 character 0 sits at 0 and character 5 at about 4.8.
                Vector3 offset = new Vector3(0, Mathf.Sin(Time.time * 2 + i * 0.1f) * 10, 0);

                int vertexIndex = charInfo.vertexIndex;
                var vertices = textInfo.meshInfo[charInfo.materialReferenceIndex].vertices;

                // Each of the four corners moves by the same offset from where it was laid out.
                vertices[vertexIndex] = initialPositions[i * 4] + offset;
                vertices[vertexIndex + 1] = initialPositions[i * 4 + 1] + offset;
                vertices[vertexIndex + 2] = initialPositions[i * 4 + 2] + offset;
                vertices[vertexIndex + 3] = initialPositions[i * 4 + 3] + offset;
            }

            // Edited vertex arrays only take effect once they are pushed back into each sub-mesh.
            for (int i = 0; i < textInfo.meshInfo.Length; i++)
            {
                textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
                loadingText.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
            }

            yield return new WaitForSeconds(textAnimationInterval);
        }
    }
}
