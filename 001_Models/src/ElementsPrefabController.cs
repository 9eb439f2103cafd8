/*
 * Exposes one Button from a prefab. In Awake it falls back to the first Button found among its
 * children when none is assigned, and logs an error if there is still none.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElementsPrefabController : MonoBehaviour
{
    [SerializeField]
    private Button elementButton;

    public Button ElementButton => elementButton;

    void Awake()
    {
        if (elementButton == null)
        {
            elementButton = GetComponentInChildren<Button>();
        }

        if (elementButton == null)
        {
            Debug.LogError("Button が ElementsPrefab 内に見つかりません。");
        }
    }
}
