/*
 * This VContainer composition root runs Configure when the scope builds. Serialized asset and
 * scene references are registered as existing instances, and plain classes become one singleton
 * per scope. Components already in the scene are looked up and injected rather than created.
 * Presenters and processes are registered as entry points, so VContainer calls their lifecycle
 * interfaces without any scene object hosting them. Every type listed here can then receive the
 * others through constructor, field or method injection.
 */
using Models;
using Presenters;
using Processes;
using Processes.Events;
using UnityEngine;
using VContainer;
using VContainer.Unity;
using Views;

public class GameLifetimeScope : LifetimeScope
{
    [SerializeField]
    private WorldListBank worldListBank;
    [SerializeField]
    private DifficultyData difficultyData;
    [SerializeField]
    private ActorData actorData;
    [SerializeField]
    private PlayerStatusData playerStatusData;
    [SerializeField]
    private ItemAppearData itemAppearData;
    [SerializeField]
    private PlayerItemData playerItemData;
    [SerializeField]
    private PlayerInventory playerInventory;
    [SerializeField]
    private ItemDropView itemDropView;
    [SerializeField]
    private CardManager cardManager;
    [SerializeField]
    private CardData cardData;
    [SerializeField]
    private DropTableManager dropTableManager;
    [SerializeField]
    private GaugeController gaugeController;
    [SerializeField]
    private PlayerInventoryManager playerInventoryManager;
    [SerializeField]
    private CardEffectIconView cardEffectIconView;
    [SerializeField]
    private ScoreRecordData scoreRecordData;

    protected override void Configure(IContainerBuilder builder)
    {
        //Scriptable<T>
        builder.RegisterInstance(worldListBank).AsSelf();
        builder.RegisterInstance(difficultyData).AsSelf();
        builder.RegisterInstance(actorData).AsSelf();
        builder.RegisterInstance(playerStatusData).AsSelf();
        builder.RegisterInstance(itemAppearData).AsSelf();
        builder.RegisterInstance(playerItemData).AsSelf();
        builder.RegisterInstance(playerInventory).AsSelf();
        builder.RegisterInstance(cardManager).AsSelf();
        builder.RegisterInstance(cardData).AsSelf();
        builder.RegisterInstance(dropTableManager).AsSelf();
        builder.RegisterInstance(playerInventoryManager).AsSelf();


        // 部品クラス
        builder.Register<GameInitializer>(Lifetime.Singleton);
        builder.Register<ItemDropManager>(Lifetime.Singleton);
        // Models
        builder.Register<ConvertHiraganaToRomanModel>(Lifetime.Singleton);
        builder.Register<CurrentTypingTextModel>(Lifetime.Singleton);
        builder.Register<GameStateModel>(Lifetime.Singleton);
        builder.Register<NextTypingTextModel>(Lifetime.Singleton);
        builder.Register<TypingSpeedModel>(Lifetime.Singleton);
        // The named parameter must match the constructor parameter name exactly.
        // selectedDifficulty is read once, at the moment Configure runs.
        builder.Register<TypingTextStoreModel>(Lifetime.Singleton).WithParameter("defaultDifficulty", difficultyData.selectedDifficulty);
        builder.Register<TypingErrorCountModel>(Lifetime.Singleton);
        // These three models take the same ActorData asset by parameter name instead of resolving
        // it by type.
        builder.Register<EnemyStatusStoreModel>(Lifetime.Singleton).WithParameter("actorData", actorData);
        builder.Register<TreasureStatusStoreModel>(Lifetime.Singleton).WithParameter("actorData", actorData);
        builder.Register<PlayerStatusModel>(Lifetime.Singleton).WithParameter("actorData", actorData)
        .WithParameter("playerStatusData", playerStatusData);
        builder.Register<TimerModel>(Lifetime.Singleton);
        // Views
        builder.RegisterComponentInHierarchy<GameStarter>();
        builder.RegisterComponentInHierarchy<KeyDetector>();
        builder.RegisterComponentInHierarchy<NextTypingTextView>();
        builder.RegisterComponentInHierarchy<TypingSpeedView>();
        builder.RegisterComponentInHierarchy<TypingTextView>();
        builder.RegisterComponentInHierarchy<UpdateTextButton>();
        builder.RegisterComponentInHierarchy<TypingErrorCountView>();
        builder.RegisterComponentInHierarchy<TimerView>();
        builder.RegisterComponentInHierarchy<PlayerStatusView>();
        builder.RegisterComponentInHierarchy<GameOverView>();
        builder.RegisterComponentInHierarchy<EnemyStatusView>();
        builder.RegisterComponentInHierarchy<EnemyView>();
        builder.RegisterComponentInHierarchy<ItemDropView>();
        builder.RegisterComponentInHierarchy<TestHeal>();
        // This WithParameter overload matches by type, which supplies difficultyData to
        // CutInView's injection.
        builder.RegisterComponentInHierarchy<CutInView>().WithParameter(difficultyData);
        builder.RegisterComponentInHierarchy<CardEffectView>();
        builder.RegisterComponentInHierarchy<GaugeController>();
        // RegisterComponent registers the serialized reference itself, with no search of the scene
        // hierarchy.
        builder.RegisterComponent(cardEffectIconView);
        builder.RegisterComponent(scoreRecordData).AsSelf();
        // Presenters
        builder.RegisterEntryPoint<NextTypingTextViewPresenter>(Lifetime.Singleton);
        builder.RegisterEntryPoint<TypingSpeedViewPresenter>(Lifetime.Singleton);
        builder.RegisterEntryPoint<TypingTextViewPresenter>(Lifetime.Singleton);
        // Processes
        builder.RegisterEntryPoint<GameStarterEventProcess>(Lifetime.Singleton);
        builder.RegisterEntryPoint<KeyDetectorEventProcess>(Lifetime.Singleton);
        builder.RegisterEntryPoint<UpdateProcess>(Lifetime.Singleton);
        builder.RegisterEntryPoint<TimerExpiredProcess>(Lifetime.Singleton);
        builder.RegisterEntryPoint<TypingErrorProcess>(Lifetime.Singleton);
        builder.RegisterEntryPoint<TypingGameController>(Lifetime.Singleton);

    }
}
