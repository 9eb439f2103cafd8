/*
 * Shows one randomly drawn object per named group while the follower character is hidden, and
 * hides every grouped object while it is visible or while a room event runs. Draws happen at
 * start, when an event or the follow ends, and on a ground-plane change once randomInterval has
 * passed. Each draw records the chosen position per group, so ActivateObjectsBasedOnIndices can
 * later restore the same picks. Each frame, Update also copies the follower's isN flag to each
 * grouped object's Animator.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class EventCharacterManager : MonoBehaviour
{
    /// <summary>
    /// Objects with equal group strings form one group, and a group's members are ordered as they
    /// appear in groupedObjects.
    /// </summary>
    [System.Serializable]
    public class GroupedObject
    {
        public GameObject gameObject; // オブジェクト
        public string group;          // グループ名
    }

    public List<GroupedObject> groupedObjects = new List<GroupedObject>(); // オブジェクトリスト
    [Header("現在選ばれているオブジェクト（グループごと）")]
    public List<GroupedObject> currentSelectedObjects = new List<GroupedObject>(); // 選ばれているオブジェクトリスト
    public CharacterFollower characterFollower;

    private float lastRandomTime = 0f; // 最後にランダム抽選を行った時刻を記録
    public float randomInterval = 60f; // 抽選間隔（秒）
    public RoomPlayerMovement roomPlayerMovement;

    private bool previousIsVisible; // isVisibleの前回状態を保持
    /// <summary>
    /// Each value is a position within that group's own members, not within groupedObjects: with A
    /// and C in group g1 and B in g2, index 1 for g1 means C.
    /// </summary>
    private Dictionary<string, int> activeObjectIndices = new Dictionary<string, int>(); // グループごとにアクティブなオブジェクトのインデックスを記録
    
    void Start()
    {
        // 初期化時にランダムな抽選を行う
        if (!characterFollower.isVisible)
        {
            ActivateRandomObjectsInAllGroups();
        }
        else
        {
            // isVisibleがtrueなら通常のオブジェクトを非表示
            HideAllGroupedObjects();
        }
        
        // 初期時刻を記録
        lastRandomTime = Time.time;
        // Seeds the change check in Update so it sees no change on the first frame.
        previousIsVisible = characterFollower.isVisible; // 初期状態を保持
    }

    /// <summary>
    /// OnEnable runs before Start, so roomPlayerMovement and characterFollower must already be
    /// assigned; the ground-plane event is static on RoomPlayerMovement.
    /// </summary>
    private void OnEnable()
    {
        // イベントの開始と終了時に呼び出し
        roomPlayerMovement.OnEventStart += HideAllGroupedObjects;
        roomPlayerMovement.OnEventEnd += ActivateRandomObjectsInAllGroups;
        
        // groundPlaneIndex変更イベントにメソッドを登録
        RoomPlayerMovement.OnGroundPlaneIndexChanged += CheckAndActivateRandomObjects;
        
        // キャラクターが出現した場合の処理（CharacterFollowerの状態に依存）
        characterFollower.OnFollowStart += HideAllGroupedObjects;
        characterFollower.OnFollowEnd += ActivateRandomObjectsInAllGroups;
    }

    private void OnDisable()
    {
        // イベント解除
        roomPlayerMovement.OnEventStart -= HideAllGroupedObjects;
        roomPlayerMovement.OnEventEnd -= ActivateRandomObjectsInAllGroups;
        
        // groundPlaneIndex変更イベントからメソッドを解除
        RoomPlayerMovement.OnGroundPlaneIndexChanged -= CheckAndActivateRandomObjects;
        
        // キャラクターが出現した場合の処理（CharacterFollowerの状態に依存）
        characterFollower.OnFollowStart -= HideAllGroupedObjects;
        characterFollower.OnFollowEnd -= ActivateRandomObjectsInAllGroups;
    }

    void Update()
    {
        // isVisibleがtrueの場合は非表示にする
        if (characterFollower != null)
        {
            if (characterFollower.isVisible)
            {
                // Repeated every frame while the follower is visible, so any grouped object
                // switched on elsewhere during that time is switched off again.
                HideAllGroupedObjects();
            }
        }

        if (characterFollower != null && previousIsVisible == false && characterFollower.isVisible == true)
        {
            // GroupedObjectを再抽選
            ActivateRandomObjectsInAllGroups();
            Debug.Log("isVisibleがfalseからtrueに変化したため、GroupedObjectの再抽選を実行しました。");
        }

        // isNフラグによるAnimator制御
        if (characterFollower != null && characterFollower.isN)
        {
            SetIsNOnGroupedObjectAnimators(true);
        }
        else
        {
            SetIsNOnGroupedObjectAnimators(false);
        }

        // isVisibleの状態を前回の状態として記録
        previousIsVisible = characterFollower.isVisible;
    }

    // GroupedObjectsを非表示にする
    void HideAllGroupedObjects()
    {
        foreach (var groupObject in groupedObjects)
        {
            groupObject.gameObject.SetActive(false);
        }
        
        // GroupedObjectが再び出現するので、currentSelectedObjectsをクリア
        currentSelectedObjects.Clear();
    }

    public void ActivateRandomObjectsInAllGroups()
    {
        // isVisibleがtrueの場合は処理を実行しない
        if (characterFollower != null && characterFollower.isVisible)
        {
            // Returns before clearing anything, so while the follower is visible the previous
            // draw's records stay intact.
            return;
        }

        // 現在のオブジェクトをクリア
        currentSelectedObjects.Clear();
        activeObjectIndices.Clear(); // 記録をリセット

        // 処理済みのグループ名
        List<string> processedGroups = new List<string>();

        // 各グループからランダムに1つのオブジェクトを抽選
        foreach (var groupObject in groupedObjects)
        {
            // Each group is handled once, at its first member in the list; that pass already sets
            // all later members of the group.
            if (processedGroups.Contains(groupObject.group)) continue;

            // グループ内のオブジェクトを抽出
            List<GroupedObject> groupObjects = groupedObjects.FindAll(g => g.group == groupObject.group);

            // ランダムにインデックスを選ぶ
            int activeIndex = Random.Range(0, groupObjects.Count);

            // グループ内のオブジェクトを順序通りに処理
            for (int i = 0; i < groupObjects.Count; i++)
            {
                // Integer Random.Range excludes its upper bound, so activeIndex falls in 0 to
                // Count-1 and exactly one member is switched on while the rest are switched off.
                bool isActive = (i == activeIndex); // 選ばれたインデックスのみアクティブ化
                groupObjects[i].gameObject.SetActive(isActive);

                if (isActive)
                {
                    currentSelectedObjects.Add(groupObjects[i]);
                    activeObjectIndices[groupObject.group] = activeIndex; // 記録
                }
            }

            // 処理済みグループとして記録
            processedGroups.Add(groupObject.group);
        }

        // ランダム抽選を実行したことをログに記録（デバッグ用）
        Debug.Log("全グループでランダム抽選を行いました。");
    }
    
    void SetIsNOnGroupedObjectAnimators(bool isN)
    {
        foreach (var groupObject in groupedObjects)
        {
            Animator animator = groupObject.gameObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("isN", isN);
            }
        }
    }

    /// <summary>
    /// Returns -1 for any group with no record, such as a name absent from groupedObjects or a
    /// group not drawn since the records were reset.
    /// </summary>
    public int GetActiveObjectIndex(string group)
    {
        if (activeObjectIndices.ContainsKey(group))
        {
            return activeObjectIndices[group];
        }

        Debug.LogWarning($"指定されたグループ {group} にアクティブなオブジェクトが存在しません。");
        return -1; // デフォルト値
    }
    
    // この関数は他のスクリプトから呼び出し可能
    public void ActivateObjectsBasedOnIndices()
    {
        // 選ばれているオブジェクトのリストを取得
        foreach (var groupObject in groupedObjects)
        {
            groupObject.gameObject.SetActive(false); // 最初にすべて非アクティブに
        }

        // アクティブにしたいインデックスを基にオブジェクトをアクティブにする
        foreach (var entry in activeObjectIndices)
        {
            string group = entry.Key;
            int activeIndex = entry.Value;

            // グループ内のオブジェクトを抽出
            List<GroupedObject> groupObjects = groupedObjects.FindAll(g => g.group == group);

            // インデックスが有効であれば、そのインデックスのオブジェクトのみアクティブにする
            if (activeIndex >= 0 && activeIndex < groupObjects.Count)
            {
                // The bounds check skips a record whose group has since shrunk in groupedObjects;
                // currentSelectedObjects is not rebuilt here.
                groupObjects[activeIndex].gameObject.SetActive(true);
                Debug.Log($"グループ {group} のオブジェクト {groupObjects[activeIndex].gameObject.name} をアクティブ化しました。");
            }
        }
    }
    
    // groundPlaneIndexが変更された際に、抽選間隔が経過していれば行う
    void CheckAndActivateRandomObjects(int groundPlaneIndex)
    {
        // 最後のランダム抽選から抽選間隔が経過したかチェック
        if (Time.time - lastRandomTime >= randomInterval)
        {
            // With the default 60 seconds, after a draw at t=10 a change at t=50 is ignored, while
            // one at t=75 draws and stores 75; the time is stored even when the draw returns early
            // because the follower is visible.
            ActivateRandomObjectsInAllGroups(); // ランダムオブジェクト抽選
            Debug.LogError("groundPlaneIndexが変更され、1分経過したためランダム抽選を実施しました。");
            lastRandomTime = Time.time; // 現在の時刻を記録
        }
        else
        {
            Debug.LogError("groundPlaneIndexが変更されたが、1分経過していないためランダム抽選は行われません。");
        }
    }
}
