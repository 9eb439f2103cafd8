/*
 * Restarts the game from a UI button. Start checks that a GameInitializer was injected, wires the
 * button and runs the initializer once. Each click starts a coroutine that emits OnGameEnd, waits
 * duration seconds, emits OnGameStart and runs the initializer again.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections; // コルーチン用
using VContainer;

namespace Views
{
    public class NewBehaviourScript : MonoBehaviour
    {
        [SerializeField] private float duration;
        [SerializeField] private Button controlButton; // ボタンをインスペクターで設定

        /// <summary>
        /// Private subjects keep emission inside this component; OnGameStart and OnGameEnd expose
        /// them read-only.
        /// </summary>
        private readonly Subject<Unit> _subjectOnGameStart = new Subject<Unit>();
        private readonly Subject<Unit> _subjectOnGameEnd = new Subject<Unit>();
        private GameInitializer _gameInitializer;

        public IObservable<Unit> OnGameStart => _subjectOnGameStart;
        public IObservable<Unit> OnGameEnd => _subjectOnGameEnd;

        /// <summary>
        /// VContainer method injection; it must run before Start for the null check to pass.
        /// </summary>
        [Inject]
        public void Construct(GameInitializer gameInitializer)
        {
            _gameInitializer = gameInitializer;
        }

        void Start()
        {
            // GameInitializerがnullでないか確認
            if (_gameInitializer == null)
            {
                // Returning here also skips wiring the button, so clicks do nothing for the rest
                // of this object's life.
                Debug.LogError("GameInitializer is Null");
                return;
            }

            // ボタンのクリックイベントにリスナーを追加
            controlButton.onClick.AddListener(OnControlButtonClicked);

            // 最初のゲーム初期化はStartメソッドで行う
            InitializeGame();
        }

        /// <summary>
        /// ボタンがクリックされたときの処理
        /// </summary>
        void OnControlButtonClicked()
        {
            // Every click starts its own coroutine, so several quick clicks run several
            // end-wait-start sequences that overlap.
            StartCoroutine(ControlGame());
        }

        /// <summary>
        /// ゲームの制御
        /// </summary>
        /// <returns></returns>
        private IEnumerator ControlGame()
        {
            // The end signal goes out first, so listeners stop before the wait begins.
            _subjectOnGameEnd.OnNext(Unit.Default);
            Debug.Log("タイピングソフト終了");

            // The pause between the end and start signals, in seconds.
            yield return new WaitForSeconds(duration);

            // The start signal fires before the initializer runs in InitializeGame below.
            _subjectOnGameStart.OnNext(Unit.Default);
            Debug.Log("ゲームスタート" + duration.ToString());

            // ゲーム開始時にInitializeのロジックをここで実行
            InitializeGame();
        }

        /// <summary>
        /// ゲームの初期化ロジック
        /// </summary>
        private void InitializeGame()
        {
            // Initializeメソッドを呼び出す
            _gameInitializer.Initialize();
        }
    }
}
