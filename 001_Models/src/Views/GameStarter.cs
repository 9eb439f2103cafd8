/*
 * After startup it waits for a delay and then emits the game-start signal once. Before waiting, it
 * resets the stage floor, the first-floor flag and the miss count on difficultyData.
 */
using System;
using UniRx;
using UnityEngine;
using System.Collections;

namespace Views
{
    public class GameStarter : MonoBehaviour
    {
        /// <summary>
        /// The base wait in seconds before the start signal is emitted.
        /// </summary>
        [SerializeField] private float duration; // 待機時間
        [SerializeField] private DifficultyData difficultyData;

        private readonly Subject<Unit> _subjectOnGameStart = new Subject<Unit>();

        public IObservable<Unit> OnGameStart => _subjectOnGameStart;

        /// <summary>
        /// A coroutine Start: Unity resumes it after the yielded wait.
        /// </summary>
        IEnumerator Start()
        {
            // These values are overwritten each time this component starts.
            difficultyData.stagefloor = 1;
            difficultyData.isFirstfloor = true;
            difficultyData.misscount = 0;

            if (difficultyData.isFirstfloor == true)
            {
                // The first start waits two extra seconds; for example, a duration of 3 gives a
                // 5-second wait.
                yield return new WaitForSeconds(duration+2.0f);
                // Subscribers such as GameStarterEventProcess begin the round on this signal.
                _subjectOnGameStart.OnNext(Unit.Default);
                Debug.Log("ゲームスタート" + duration.ToString()+1);
                difficultyData.isFirstfloor = false;
            }
            else if(difficultyData.isFirstfloor == false)
            {
                yield return new WaitForSeconds(duration);
                _subjectOnGameStart.OnNext(Unit.Default);
                Debug.Log("ゲーム再開" + duration.ToString());
                difficultyData.isFirstfloor = false;
            }
        }
    }
}
