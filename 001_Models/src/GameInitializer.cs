/*
 * Runs each floor of the typing battle and decides what comes after it. Initialize builds a floor
 * through InitializeGame, then hooks text completion, timer expiry and error-limit events to the
 * handlers here. Difficulties whose integer value is from 100 to 199 are treasure floors, and all
 * others are enemy floors. A completed text damages the enemy or opens the treasure, and a
 * breached limit damages the player or fails the treasure. An enemy defeat either moves to the
 * next floor through ControlGame or ends the stage. StopAllProcesses removes what Initialize
 * added, so the next Initialize does not double the handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VContainer;
using VContainer.Unity;
using UniRx;
using Views;
using Models;
using Structs;
using System.Collections;

public class GameInitializer : IInitializable, IDisposable
{
    private readonly Subject<Unit> _subjectOnGameStart = new Subject<Unit>();
    public IObservable<Unit> OnGameStart => _subjectOnGameStart;

    private readonly Subject<Unit> _subjectOnGameEnd = new Subject<Unit>();
    public IObservable<Unit> OnGameEnd => _subjectOnGameEnd;

    private readonly CurrentTypingTextModel _currentTypingTextModel;
    private readonly TypingTextStoreModel _typingTextStoreModel;
    private readonly NextTypingTextModel _nextTypingTextModel;
    private readonly GameStateModel _gameStateModel;
    private readonly TypingSpeedModel _typingSpeedModel;
    private readonly TypingErrorCountModel _typingErrorCountModel;
    private readonly EnemyStatusStoreModel _enemyStatusStoreModel;
    private readonly TreasureStatusStoreModel _treasureStatusStoreModel;
    private readonly EnemyStatusView _enemyStatusView;
    private readonly EnemyView _enemyView;
    private readonly CutInView _cutInView;
    private readonly TimerModel _timerModel;
    private readonly Views.TimerView _timerView;
    private readonly UpdateTextButton _updateTextButton;
    private readonly ConvertHiraganaToRomanModel _convertHiraganaToRomanModel;
    private readonly DifficultyData _difficultyData;
    private readonly PlayerStatusModel _playerStatusModel;
    private readonly PlayerStatusData _playerStatusData;
    private readonly GameOverView _gameOverView;
    private readonly ItemDropManager _itemDropManager;
    private readonly CardData _cardData;
    private readonly CardManager _cardManager;
    private readonly GaugeController _gaugeController;
    private readonly ScoreRecordData _scoreRecordData;

    /// <summary>
    /// Re-raised from CardManager through the relay methods while an enemy floor is active, so
    /// listeners need no reference to CardManager.
    /// </summary>
    public event Action<CardEffect> OnCardEffectApplied;
    public event Action OnCardEffectReset;
    /// <summary>
    /// Holds the UniRx subscriptions Initialize makes for the current floor. StopAllProcesses
    /// clears it and Dispose disposes it.
    /// </summary>
    private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
    private int saveexp = 0;
    private int floor = 0;
    private int stage = 0;
    /// <summary>
    /// Timer reading captured by StartTypingTimer when an enemy floor starts. CompleteTyping
    /// measures from it.
    /// </summary>
    private float _typingStartTime;
    /// <summary>
    /// Running sum of typing durations. It is passed to GameOverView on each completed enemy text
    /// and each enemy defeat, and set back to zero whenever a limit is exceeded.
    /// </summary>
    private float _totalTypingTime = 0;
    private bool isdead = false;

    /// <summary>
    /// VContainer constructor injection. The constructor only stores references, and no event is
    /// hooked until Initialize runs.
    /// </summary>
    [Inject]
    public GameInitializer(
        CurrentTypingTextModel currentTypingTextModel,
        TypingTextStoreModel typingTextStoreModel,
        NextTypingTextModel nextTypingTextModel,
        GameStateModel gameStateModel,
        TypingSpeedModel typingSpeedModel,
        TypingErrorCountModel typingErrorCountModel,
        EnemyStatusStoreModel enemyStatusStoreModel,
        EnemyStatusView enemyStatusView,
        TimerModel timerModel,
        Views.TimerView timerView,
        EnemyView enemyView,
        CutInView cutInView,
        UpdateTextButton updateTextButton,
        ConvertHiraganaToRomanModel convertHiraganaToRomanModel,
        DifficultyData difficultyData,
        PlayerStatusModel playerStatusModel,
        PlayerStatusData playerStatusData,
        GameOverView gameOverView,
        ItemDropManager itemDropManager,
        CardData cardData,
        CardManager cardManager,
        GaugeController gaugeController,
        TreasureStatusStoreModel treasureStatusStoreModel,
        ScoreRecordData scoreRecordData)
    {
        _currentTypingTextModel = currentTypingTextModel;
        _typingTextStoreModel = typingTextStoreModel;
        _nextTypingTextModel = nextTypingTextModel;
        _gameStateModel = gameStateModel;
        _typingSpeedModel = typingSpeedModel;
        _typingErrorCountModel = typingErrorCountModel;
        _enemyStatusStoreModel = enemyStatusStoreModel;
        _enemyStatusView = enemyStatusView;
        _enemyView = enemyView;
        _cutInView = cutInView;
        _timerModel = timerModel;
        _timerView = timerView;
        _updateTextButton = updateTextButton;
        _convertHiraganaToRomanModel = convertHiraganaToRomanModel;
        _difficultyData = difficultyData;
        _playerStatusModel = playerStatusModel;
        _playerStatusData = playerStatusData;
        _gameOverView = gameOverView;
        _itemDropManager = itemDropManager;
        _cardData = cardData;
        _cardManager = cardManager;
        _gaugeController = gaugeController;
        _treasureStatusStoreModel = treasureStatusStoreModel;
        _scoreRecordData = scoreRecordData;

    }

    /// <summary>
    /// Called from Initialize on enemy floors after the time limit is set. Nothing else in this
    /// class updates the start reading during a floor.
    /// </summary>
    void StartTypingTimer()
    {
        _typingStartTime = _timerModel.CurrentTime.Value;
        Debug.Log($"Typing started at {_typingStartTime} seconds.");
    }

    void CompleteTyping()
    {
        float typingEndTime = _timerModel.CurrentTime.Value;
        // Start minus end is positive when CurrentTime falls between the two reads. For example, a
        // start of 30 and a completion at 22 adds 8 to the total.
        float typingDuration = _typingStartTime - typingEndTime;
        _totalTypingTime += typingDuration;
        Debug.Log($"Typing completed in {typingDuration} seconds. Total typing time: {_totalTypingTime} seconds.");
        // OnTextCompleted reduces the enemy's HP before calling this, so the check sees the value
        // after the hit. A surviving enemy gets the hit reaction and attack sound, and a beaten
        // one gets only the defeat sound.
        if (_enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty).hp > 0)
        {
            _enemyView.OnEnemyHit();
            AudioManager.Instance.PlaySFX("攻撃");
        }
        else
        {
            AudioManager.Instance.PlaySFX("撃破");
        }

        _gameOverView.SetTotalTypingTime(_totalTypingTime);
    }

    public bool IsTreasureStage(Enums.DifficultyLevel difficultyLevel)
    {
        // Integer division picks out the hundreds band. 105 / 100 = 1 is a treasure floor, while
        // 42 / 100 = 0 and 200 / 100 = 2 are not.
        return (int)difficultyLevel / 100 == 1;
    }

    /// <summary>
    /// Coroutine that moves to the next floor. OnEnemyDefeated starts it with 1.2 seconds after
    /// incrementing the stage floor. The treasure and last-floor branches also play a cut-in and
    /// wait a further duration + 0.5 seconds, about 2.9 s in all. An ordinary floor waits 1.2 s.
    /// </summary>
    IEnumerator ControlGame(float duration)
    {
        CoroutineRunner.Instance.StartCoroutine(_gameOverView.GoNextFloor(duration));

        // Runs before any wait, so no completion, timer or error handler is attached during the
        // transition. Initialize afterwards then adds each handler once.
        StopAllProcesses();
        Debug.Log("タイピングソフト終了");

        if (IsTreasureStage(_difficultyData.selectedDifficulty))
        {
            yield return new WaitForSeconds(duration);
            _cutInView.PlayCutIn("開錠開始");
            yield return new WaitForSeconds(duration + 0.5f);

            Debug.Log($"ゲームスタート{duration}");
            CoroutineRunner.Instance.StartCoroutine(_gameOverView.OpenNextFloor(duration));
            Initialize();
        }
        else
        {
            var enemyStatus = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty);
            // The floor counter was already incremented by OnEnemyDefeated, but the status still
            // belongs to the enemy just beaten. With a stagefloor of 3, moving from floor 2 to 3
            // gives 3 >= 3 and takes the last-floor cut-in.
            int currentStageFloor = _difficultyData.stagefloor;
            int stagefloor = enemyStatus.stagefloor;
            if (currentStageFloor >= stagefloor)
            {
                yield return new WaitForSeconds(duration);
                _cutInView.PlayCutIn("ラストフロア");

                yield return new WaitForSeconds(duration + 0.5f);
                Debug.Log($"ゲームスタート{duration}");
                CoroutineRunner.Instance.StartCoroutine(_gameOverView.OpenNextFloor(duration));
                Initialize();
            }
            else
            {
                yield return new WaitForSeconds(duration);
                Debug.Log($"ゲームスタート{duration}{0.3f}");
                CoroutineRunner.Instance.StartCoroutine(_gameOverView.OpenNextFloor(duration));
                Initialize();
            }
        }
    }

    /// <summary>
    /// Called by VContainer as IInitializable and again by ControlGame for each later floor. Every
    /// += here adds another handler rather than replacing one, so a floor must be stopped before
    /// this runs again.
    /// </summary>
    public void Initialize()
    {
        Enums.DifficultyLevel selecteddifficulty = _difficultyData.selectedDifficulty;
        InitializeGame(selecteddifficulty);

        if (IsTreasureStage(selecteddifficulty))
        {
            // Treasure floors hook less than enemy floors: no defeat handler, no text-update
            // button, no card relays and no typing start time.
            _enemyView.SpawnTreasure();

            _currentTypingTextModel.OnChangedTitle.Subscribe(_ =>
            {
                _timerModel.ResetTimer();
            }).AddTo(_compositeDisposable);

            _currentTypingTextModel.OnChangedTitle.Subscribe(_ =>
            {
                _timerModel.ResetTimer();
            }).AddTo(_compositeDisposable);
        }
        else
        {
            _enemyView.SpawnEnemy();

            // Only enemy floors listen for defeat. A treasure floor ends through OnTextCompleted
            // or OnLimitExceeded instead.
            _enemyStatusStoreModel.OnEnemyDefeated += OnEnemyDefeated;

            _currentTypingTextModel.OnChangedTitle.Subscribe(_ =>
            {
                _timerModel.ResetTimer();
            }).AddTo(_compositeDisposable);

            // The button moves to the queued text the same way a breached limit does on an enemy
            // floor.
            _updateTextButton.OnUpdateText.Subscribe(_ => UpdateText()).AddTo(_compositeDisposable);

            // Named relays, so StopAllProcesses and Dispose can remove them again.
            _cardManager.OnCardEffectApplied += RelayCardEffectApplied;
            _cardManager.OnCardEffectReset += RelayCardEffectReset;
            // The active card is applied again on each enemy floor, before the time limit below is
            // read.
            ApplyCardEffectIfAvailable();
            LogCardEffect();

            // Reads the limit again from the enemy's stored status after any card effect has run,
            // then records the typing start time against it.
            _timerModel.SetTimeLimit(_enemyStatusStoreModel.GetEnemyStatus(selecteddifficulty).timelimit);
            StartTypingTimer();
        }
        // Shared by both floor kinds. One OnLimitExceeded handles both timer expiry and the miss
        // limit, and the floor kind is decided inside it.
        _timerView.Initialize(_timerModel);
        _currentTypingTextModel.TextCompleted += OnTextCompleted;
        _timerModel.TimerExpired += OnLimitExceeded;
        _typingErrorCountModel.ErrorLimitExceeded += OnLimitExceeded;
    }

    /// <summary>
    /// Resets the per-floor models in a fixed order: player stats, the shield gauge link, a random
    /// current text, state None and speed measurement. Limits then come from a freshly reset
    /// treasure or enemy status, and the Typing state is entered only once all of these are in
    /// place.
    /// </summary>
    public void InitializeGame(Enums.DifficultyLevel difficultyLevel)
    {
        _playerStatusModel.InitializeStatus(_playerStatusData.lv); //ゲーム起動時にアサインされたレベルに基づいてプレイヤーのステータスを初期化
        Debug.Log($"Player initialized: Lv = {_playerStatusModel.Lv}, Hp = {_playerStatusModel.Hp}, Att = {_playerStatusModel.Att}, Deff = {_playerStatusModel.Deff}, Exp = {_playerStatusModel.Exp}, Xp = {_playerStatusModel.Xp}, Hand = {_playerStatusModel.Hand}");
        // Added on every floor and removed in StopAllProcesses before the next one.
        _playerStatusModel.OnShieldCountChanged += _gaugeController.UpdateShieldCount;

        TypingText typingText = _typingTextStoreModel.RandomTypingText;

        _currentTypingTextModel.SetTitle(typingText.title);
        // The hiragana is converted to roman characters before it is stored, so the player types
        // the romanised form.
        _currentTypingTextModel.SetCharacters(_convertHiraganaToRomanModel.ConvertHiraganaToRoman(new List<char>(typingText.hiragana)));
        _currentTypingTextModel.ResetCharactersIndex();
        _typingTextStoreModel.SetCurrentTypingText(typingText);

        _gameStateModel.ChangeGameStateName(Enums.GameStateName.None);

        _typingSpeedModel.StartMeasure();

        if (IsTreasureStage(difficultyLevel))
        {
            // A treasure floor queues no next text. UpdateText is not reached there, because
            // neither the button nor the treasure branch of OnLimitExceeded is wired to it.
            var treasurestatus = _treasureStatusStoreModel.ResetTreasureStatus(difficultyLevel);
            Debug.Log($"Initialized with Treasure: ID = {treasurestatus.id}, Timelimit = {treasurestatus.timelimit}");
            _timerModel.SetTimeLimit(treasurestatus.timelimit);
            _typingErrorCountModel.SetMissLimit(treasurestatus.misslimit);
        }
        else
        {
            // Queues a text other than the current one, which UpdateText later promotes.
            TypingText nextTypingText = _typingTextStoreModel.GetDifferentTypingText(typingText);

            _nextTypingTextModel.SetTypingText(nextTypingText);

            var enemyStatus = _enemyStatusStoreModel.ResetEnemyStatus(difficultyLevel);
            Debug.Log($"Initialized with Enemy: ID = {enemyStatus.id}, HP = {enemyStatus.hp}, ATT = {enemyStatus.att}, TimeLimit = {enemyStatus.timelimit}, MissLimit = {enemyStatus.misslimit}");
            _enemyStatusView.UpdateEnemyStatus();
            _timerModel.SetTimeLimit(enemyStatus.timelimit);
            _typingErrorCountModel.SetMissLimit(enemyStatus.misslimit);
            Debug.Log("タイムリミットの設定、ゲームコントローラー");
        }
        
        _gameStateModel.ChangeGameStateName(Enums.GameStateName.Typing); //現在のゲーム状態をタイピング状態始める関数が記述

    }

    // カード効果を適用する
    public void ApplyCardEffect(CardEffect cardEffect)
    {
        // Does nothing on treasure floors. NullifyDamage becomes a temporary shield of Value and
        // returns before ApplyEffect. Every other effect type applies itself to the player, the
        // enemy store and the timer.
        if (!IsTreasureStage(_difficultyData.selectedDifficulty))
        {
            if (cardEffect.EffectType == CardEffectType.NullifyDamage)
            {
                _playerStatusModel.AddTemporaryShield(cardEffect.Value);
                Debug.LogError("シールドカード効果適用" + cardEffect.Value);
                return;
            }
            cardEffect.ApplyEffect(_playerStatusModel, _enemyStatusStoreModel, _timerModel);
            Debug.LogError("カード効果を適用" + cardEffect.EffectType);
        }
    }

    private void OnTextCompleted() // モデルのイベントにサブスクライブ
    {
        Enums.DifficultyLevel difficulty = _difficultyData.selectedDifficulty;
        // プレイヤーの攻撃力に基づいてテキストの完了処理を行う

        if (IsTreasureStage(difficulty))
        {
            // One completed text opens the chest, counts a treasure tile and ends the floor
            // through OnTreasureOpen.
            _scoreRecordData.treasureTile++;
            _cutInView.PlayCutIn("開錠成功");
            AudioManager.Instance.PlaySFX("開錠");
            OnTreasureOpen();
        }
        else
        {
            // Damage equals the player's Att. This runs before CompleteTyping so its HP check sees
            // the hit.
            _enemyStatusStoreModel.ReduceEnemyHp(_difficultyData.selectedDifficulty, _playerStatusModel.Att);

            // A HealOnCorrectTyping card heals by its Value on each completed text. For example,
            // Value 5 restores 5 HP per text.
            if (_cardData.hasActiveCard && _cardData.activeCard.EffectType == CardEffectType.HealOnCorrectTyping)
            {
                _playerStatusModel.HealHp(_cardData.activeCard.Value);
                Debug.Log($"Healed {_cardData.activeCard.Value} HP due to HealOnCorrectTyping effect.");
            }

            CompleteTyping();
            // Restarts the time limit for the next text against the same enemy.
            _timerModel.ResetTimer();
        }

        // Counted for both floor kinds. On a treasure floor this happens after OnTreasureOpen has
        // already stopped the floor.
        _scoreRecordData.clearedTexts++;
        _gameOverView.AddCorrectCount();
    }

    /// <summary>
    /// On a treasure floor, either breach fails the chest and stops the floor. On an enemy floor,
    /// the player takes the enemy's att as damage and moves to the next text, and the floor goes
    /// on.
    /// </summary>
    private void OnLimitExceeded() // モデルのイベントにサブスクライブ
    {
        Enums.DifficultyLevel difficulty = _difficultyData.selectedDifficulty;
        Debug.Log("宝箱フラグ" + IsTreasureStage(difficulty));
        if (IsTreasureStage(difficulty))
        {
            _cutInView.PlayCutIn("開錠失敗");
            AudioManager.Instance.PlaySFX("撃破");
            Debug.Log("宝箱失敗");
            _enemyView.DefeatedTreasure();
            CoroutineRunner.Instance.StartCoroutine(_gameOverView.ShowGameOverPanel(false ,3));
            StopAllProcesses();
        }
        else
        {
            var status = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty);
            int enemyatt = status.att; // 敵の攻撃力を取得
            _playerStatusModel.ReduceHp(enemyatt); // プレイヤーのHPを減らす
            UpdateText();
            Debug.Log("敵失敗");
            AudioManager.Instance.PlaySFX("攻撃");
        }

        // The accumulated typing time is discarded on every breach, in both branches.
        _totalTypingTime = 0f;
    }

    /// <summary>
    /// Moves the queued text into current and queues a different one behind it. It then resets the
    /// miss count and the timer, so the new text starts with its full limits.
    /// </summary>
    private void UpdateText()
    {
        TypingText typingText = _nextTypingTextModel.TypingText;
        _currentTypingTextModel.SetTitle(typingText.title);
        _currentTypingTextModel.SetCharacters(_convertHiraganaToRomanModel.ConvertHiraganaToRoman(new List<char>(typingText.hiragana)));
        _currentTypingTextModel.ResetCharactersIndex();
        _typingTextStoreModel.SetCurrentTypingText(typingText);

        TypingText nextTypingText = _typingTextStoreModel.GetDifferentTypingText(typingText);
        _nextTypingTextModel.SetTypingText(nextTypingText);

        _typingErrorCountModel.ResetErrorCount();

        _timerModel.ResetTimer();
        _timerView.Initialize(_timerModel);
        _playerStatusModel.OnTextUpdated();
    }

    /// <summary>
    /// Ends a treasure floor. Drops are requested for the difficulty and moved into the inventory,
    /// and the result panel is started with a 4-second argument. StopAllProcesses runs last.
    /// </summary>
    private void OnTreasureOpen()
    {
        var status = _treasureStatusStoreModel.GetTreasureStatus(_difficultyData.selectedDifficulty);
        _itemDropManager.OnEnemyDefeated(_difficultyData.selectedDifficulty);        
        CoroutineRunner.Instance.StartCoroutine(_gameOverView.ShowGameOverPanel(false, 4));
        _itemDropManager.InsertHeldItemsIntoInventory();
        _enemyView.OnTreasureStatusChanged();
        StopAllProcesses();
    }

    /// <summary>
    /// Grants XP and drops first. If the stage floor counter is below the beaten enemy's
    /// stagefloor, it increments the counter and ControlGame builds the next floor. Otherwise the
    /// stage ends with the result panel.
    /// </summary>
    private void OnEnemyDefeated(int exp, Enums.DifficultyLevel nextEnemyId)
    {
        var enemyStatus = _enemyStatusStoreModel.GetEnemyStatus(_difficultyData.selectedDifficulty);

        int currentStageFloor = _difficultyData.stagefloor;
        int stagefloor = enemyStatus.stagefloor;
        bool isBoss = enemyStatus.isBoss;
        // プレイヤーの経験値を増やす
        _playerStatusModel.IncreaseXp(exp);

        _gameOverView.SetTotalTypingTime(_totalTypingTime);

        // プレイヤーのドロップアイテム数を設定
        int additionalDropCount =
        _cardData.hasActiveCard && _cardData.activeCard.EffectType == CardEffectType.IncreaseDropCount
            ? _cardData.activeCard.Value
            : 0;
        // The extra drop count is the Value of an active IncreaseDropCount card, and 0 otherwise.
        // For example, a card with Value 2 passes 2.
        _itemDropManager.OnEnemyDefeated(_difficultyData.selectedDifficulty, additionalDropCount);
        _scoreRecordData.destroyedEnemyCount++;
        // Example: with an enemy stagefloor of 3, defeats on floors 1 and 2 continue the stage,
        // and the defeat on floor 3 ends it.
        if (currentStageFloor < stagefloor)
        {
            _difficultyData.IncrementStageFloor();

            CoroutineRunner.Instance.StartCoroutine(ControlGame(1.2f));

            return;
        }
        if (currentStageFloor >= stagefloor)
        {
            _scoreRecordData.battleTile++;
            Debug.Log($"battleTile incremented. New value: {_scoreRecordData.battleTile}");
            if (_cardData.hasActiveCard && _cardData.activeCard.EffectType == CardEffectType.HealOnCorrectTyping)
            {
                _playerStatusModel.HealHp(_cardData.activeCard.Value);
                Debug.Log($"Healed {_cardData.activeCard.Value} HP due to HealOnCorrectTyping effect.");
            }
            Debug.Log("ボスかどうか" + isBoss);
            // Only a boss defeat counts a cleared stage, and only then is true passed to the
            // result panel.
            if (isBoss)
            {
                AudioManager.Instance.PlaySFXMultipleTimes("撃破", 4, 0.4f);
                _scoreRecordData.clearedStages++;
            }
            CoroutineRunner.Instance.StartCoroutine(_gameOverView.ShowGameOverPanel(isBoss, 2.5f));
            _itemDropManager.InsertHeldItemsIntoInventory();
            // The active card ends with the stage. Nothing in this class clears it earlier, so
            // until here Initialize applies it again on every enemy floor.
            _cardData.activeCard = null;
            _cardData.hasActiveCard = false;

            // すべての処理を停止
            StopAllProcesses();
        }
    }

    /// <summary>
    /// Tears down the current floor. Clear, unlike Dispose, leaves the CompositeDisposable usable
    /// for the next Initialize. Removing a handler that was never added, such as the defeat handler
    /// after a treasure floor, has no effect.
    /// </summary>
    public void StopAllProcesses()
    {
        _compositeDisposable.Clear();

        _timerModel.TimerExpired -= OnLimitExceeded;
        _typingErrorCountModel.ErrorLimitExceeded -= OnLimitExceeded;
        _currentTypingTextModel.TextCompleted -= OnTextCompleted;
        _enemyStatusStoreModel.OnEnemyDefeated -= OnEnemyDefeated;
        _cardManager.OnCardEffectApplied -= RelayCardEffectApplied;
        _cardManager.OnCardEffectReset -= RelayCardEffectReset;
        _playerStatusModel.OnShieldCountChanged -= _gaugeController.UpdateShieldCount;

        // The state goes to None and the timer stops, so the game stays idle until Initialize sets
        // Typing again.
        _gameStateModel.ChangeGameStateName(Enums.GameStateName.None);

        _timerModel.StopTimer();
        _typingErrorCountModel.ResetAllErrorCounts();

        Debug.Log("タイピングソフト全体の処理を停止しました");
    }

    public void Dispose()
    {
        // Final teardown when the container is disposed. It removes the same handlers as
        // StopAllProcesses, but the disposed CompositeDisposable is not meant for further
        // subscriptions.
        _compositeDisposable.Dispose();

        _timerModel.TimerExpired -= OnLimitExceeded;
        _typingErrorCountModel.ErrorLimitExceeded -= OnLimitExceeded;
        _currentTypingTextModel.TextCompleted -= OnTextCompleted;
        _enemyStatusStoreModel.OnEnemyDefeated -= OnEnemyDefeated;

        _cardManager.OnCardEffectApplied -= RelayCardEffectApplied;
        _cardManager.OnCardEffectReset -= RelayCardEffectReset;
        _playerStatusModel.OnShieldCountChanged -= _gaugeController.UpdateShieldCount;
    }

    /// <summary>
    /// Forwards CardManager's event to this class's listeners. With no listener, the
    /// null-conditional call does nothing.
    /// </summary>
    void RelayCardEffectApplied(CardEffect effect) => OnCardEffectApplied?.Invoke(effect);

    void RelayCardEffectReset() => OnCardEffectReset?.Invoke();

    void ApplyCardEffectIfAvailable()
    {
        if (_cardData.hasActiveCard && !IsTreasureStage(_difficultyData.selectedDifficulty))
        {
            ApplyCardEffect(_cardData.activeCard);
        }
    }

    void LogCardEffect()
    {
        // Checks the reference as well as the flag before reading the card's fields.
        if (_cardData.hasActiveCard && _cardData.activeCard != null)
        {
            CardEffect effect = _cardData.activeCard;
            Debug.Log($"Active Card: {effect.Name}, Effect: {effect.EffectType}, Value: {effect.Value}, Duration: {effect.Duration}, CorrectTypingLimit: {effect.CorrectTypingLimit}");
        }
        else
        {
            Debug.Log("No active card.");
        }
    }

    public CardEffect GetActiveCardEffect()
    {
        // Returns null when no card is active. Otherwise it returns the stored card, which is null
        // too if the flag is set without a card.
        if (!_cardData.hasActiveCard)
        {
            return null; // カード効果がない場合
        }
        return _cardData.activeCard; // 現在のカード効果を返す
    }
}
