/*
 * Manages the scene objects for the current opponent. It spawns the enemy or boss prefab at
 * spawnPoint, plays hit effects, and swaps the opponent for a defeat effect when the store reports
 * HP at or below zero. It also handles the treasure chest at TspawnPoint. One reference,
 * _currentEnemy, is shared by enemies and chests, so spawning either destroys whatever was held
 * before. The defeat reaction comes from OnEnemyStatusChanged, subscribed in Start. Spawning, hit
 * and treasure methods are called from outside.
 */
using System.Collections;
using Structs;
using UnityEngine;
using VContainer;

public class EnemyView : MonoBehaviour
{
    [SerializeField] private GameObject enemyPrefab;
    [SerializeField] private GameObject bossPrefab; 
    [SerializeField] private GameObject hitPrefab;
    [SerializeField] private GameObject bossdefeatedPrefab; 
    [SerializeField] private GameObject defeatedPrefab;
    [SerializeField] private GameObject treasurePrefab; 
    [SerializeField] private GameObject openTreasurePrefab;
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private Transform TspawnPoint;

    private Models.EnemyStatusStoreModel _enemyStatusStoreModel;
    private DifficultyData _difficultyData;
    private GameObject _currentEnemy;
    private GameObject _currentHit;

    [Inject]
    public void Construct(Models.EnemyStatusStoreModel enemyStatusStoreModel, DifficultyData difficultyData)
    {
        _enemyStatusStoreModel = enemyStatusStoreModel;
        _difficultyData = difficultyData;
    }

    private void Start()
    {
        _enemyStatusStoreModel.OnEnemyStatusChanged += OnEnemyStatusChanged;
    }

    private void OnDestroy()
    {
        _enemyStatusStoreModel.OnEnemyStatusChanged -= OnEnemyStatusChanged;
    }

    /// <summary>
    /// Does nothing at difficulty 100 or above. Otherwise it spawns a boss only when the status is
    /// a boss and the current floor has reached its stagefloor: with stagefloor 5, floors 1–4 get
    /// the regular prefab and floor 5 the boss.
    /// </summary>
    public void SpawnEnemy()
    {
        if ((int)_difficultyData.selectedDifficulty < 100) {
            
            if (_currentEnemy != null)
            {
                Destroy(_currentEnemy);
            }

            var enemyStatus = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty);
            if (_difficultyData.stagefloor >= enemyStatus.stagefloor && enemyStatus.isBoss)
            {
                _currentEnemy = Instantiate(bossPrefab, spawnPoint.position, spawnPoint.rotation);
                Debug.Log($"ボスが生成されました: {enemyStatus.id}");
            } else
            {
                _currentEnemy = Instantiate(enemyPrefab, spawnPoint.position, spawnPoint.rotation);
                Debug.Log($"敵が生成されました: {enemyStatus.id}");
            }
        }

    }

    /// <summary>
    /// Only one hit effect exists at a time; a new hit destroys the previous one even if it is
    /// still playing.
    /// </summary>
    public void OnEnemyHit()
    {
        // 古いHitが存在する場合はDestroyする
        if (_currentHit != null)
        {
            Destroy(_currentHit);
        }

        // スポーンポイントのrotationを加味してエフェクトを生成
        _currentHit = Instantiate(hitPrefab, spawnPoint.position, spawnPoint.rotation);

        // エフェクト終了を待機してDestroy
        var particleSystem = _currentHit.GetComponent<ParticleSystem>();
        if (particleSystem != null)
        {
            StartCoroutine(DestroyHitWhenParticleFinished(particleSystem));
        }
    }

    /// <summary>
    /// The effect is captured at start because _currentHit can be replaced by a later hit; each
    /// coroutine destroys only the effect it was started for.
    /// </summary>
    private IEnumerator DestroyHitWhenParticleFinished(ParticleSystem particleSystem)
    {
        var hit = _currentHit;

        // A destroyed particle system compares equal to null in Unity, so the loop also ends when
        // the effect was already removed by a newer hit.
        while (particleSystem != null && particleSystem.isPlaying)
        {
            yield return null;
        }

        Destroy(hit);
    }

    /// <summary>
    /// Uses the same boss test as SpawnEnemy, so the defeat effect matches the spawned prefab for
    /// the same floor. Defeat effects are not tracked and this view never destroys them.
    /// </summary>
    private void OnEnemyStatusChanged(EnemyStatus enemyStatus)
    {
        // 敵のHPが0になったら対応した敵を破棄
        if (enemyStatus.hp <= 0)
        {
            if (_difficultyData.stagefloor >= enemyStatus.stagefloor && enemyStatus.isBoss)
            {
                Destroy(_currentEnemy);
                Instantiate(bossdefeatedPrefab, spawnPoint.position, spawnPoint.rotation);
                Debug.Log($"ボスが撃破されました: {enemyStatus.id}");              
            } else
            {
                Destroy(_currentEnemy);
                Instantiate(defeatedPrefab, spawnPoint.position, spawnPoint.rotation);
                Debug.Log($"敵が撃破されました: {enemyStatus.id}");
            }
        }
    }

    /// <summary>
    /// Spawns regardless of difficulty, replacing any enemy still held.
    /// </summary>
    public void SpawnTreasure()
    {
        // 古い敵が存在する場合はDestroyする
        if (_currentEnemy != null)
        {
            Destroy(_currentEnemy);
        }

        // 宝箱をスポーンポイントのrotationを加味してスポーンさせる
        _currentEnemy = Instantiate(treasurePrefab, TspawnPoint.position, TspawnPoint.rotation);
        Debug.Log($"宝箱が生成されました: ");
    }

    /// <summary>
    /// Plays the boss defeat effect at spawnPoint, not at the chest's TspawnPoint.
    /// </summary>
    public void DefeatedTreasure()
    {
        // 敵を撃破する
        Destroy(_currentEnemy);

        // 撃破エフェクトをスポーンポイントのrotationを加味してスポーンさせる
        Instantiate(bossdefeatedPrefab, spawnPoint.position, spawnPoint.rotation);
    }

    /// <summary>
    /// The open chest is not stored in _currentEnemy, so later calls do not remove it.
    /// </summary>
    public void OnTreasureStatusChanged()
    {
        // 宝箱を撃破する
        Destroy(_currentEnemy);

        // 開いた宝箱をスポーンポイントのrotationを加味してスポーンさせる
        Instantiate(openTreasurePrefab, TspawnPoint.position, TspawnPoint.rotation);
    }
}
