/*
 * Tests drive the game through scripted Player commands (click, hover, leave, scene, type) and Map
 * helpers, then check the hand in CardHandManager, the phase and panel state in HandUI, and how
 * many card objects each panel shows. Each test starts from Map.Boot. Together they cover keeping
 * the hand across scenes and reboots, raising and lowering the hand panel with a hover tooltip,
 * using, swapping and returning the active card, discarding (including the forced discard on a
 * full hand), the multi-card offer, and a used card acting in a Typing battle.
 */
using System.IO;
using System.Linq;
using HexEditor;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HandTests
    {
        /// <summary>
        /// Hand and Ui are looked up again on every access, so after a scene change or reboot they
        /// point at the live objects rather than at ones that were destroyed.
        /// </summary>
        private static CardHandManager Hand => Object.FindObjectOfType<CardHandManager>();
        private static HandUI Ui => Object.FindObjectOfType<HandUI>();
        private static string[] Names => Hand.handCards.Select(c => c.Name).ToArray();

        /// <summary>
        /// After the n clicks there is a one-second wait, so the asserts that follow see the added
        /// cards.
        /// </summary>
        private static void AddCards(int n)
        {
            for (int i = 0; i < n; i++) Player.Do("click AddCardButton");
            Player.Wait(1);
        }

        /// <summary>
        /// Only direct children named Card(Clone) that are active themselves are counted, so hidden
        /// card objects left under a panel do not inflate the count.
        /// </summary>
        private static int Count(string panel) => Player.Find(panel).transform.Cast<Transform>().Count(t => t.name == "Card(Clone)" && t.gameObject.activeSelf);

        [Fact]
        public void TheHandIsKeptAcrossScenesAndRestartsTrimmedToTheHandSizeAndClearedOnFirstEntry()
        {
            // The boot data is kept so the later Boot calls restart from the same save.
            var data = Map.Boot();
            AddCards(2);
            var kept = Names;
            Player.Do("scene Typing");
            Player.Do("scene Nanido");
            Player.Frames(2);
            Assert.Equal(kept, Names);
            Assert.Equal(2, Count("Hand/HandPanel"));
            // With limit = 5, for example, the 2 cards already held plus 4 more give 6, one over
            // the limit.
            int limit = Assets.Get<PlayerStatusData>().hand;
            AddCards(limit - 1);
            Assert.Equal(limit + 1, Hand.handCards.Count);
            // Rebooting with first: false keeps the hand but cuts it to the limit, and HandCount
            // then reads "5/5".
            Map.Boot(data, past: false, first: false);
            Assert.Equal(limit, Hand.handCards.Count);
            Assert.Equal($"{limit}/{limit}", Map.Text("HandCount"));
            // Booting again without first: false is expected to start with an empty hand.
            Map.Boot(data, past: false);
            Assert.Empty(Hand.handCards);
        }

        [Fact]
        public void ClickingTheHandPanelRaisesAndLowersItAndHoveringACardRaisesItWithItsTooltip()
        {
            Map.Boot();
            AddCards(1);
            var panel = (RectTransform)Player.Find("Hand/HandPanel").transform;
            Player.Do("click ClickPanel");
            Player.Wait(1);
            Assert.Equal(HandUI.PanelState.Up, Ui.CurrentPanelState);
            // The third argument is the number of decimal places compared; the panel sits at y 200
            // when Up and at -300 when Down.
            Assert.Equal(200f, panel.anchoredPosition.y, 1);
            Player.Do("hover HandPanel/Card(Clone)");
            Player.Wait(0.5f);
            Assert.Equal(50f, Player.Find("HandPanel/Card(Clone)").transform.localPosition.y, 1);
            Assert.True(Map.Shown("Hand/Tooltip"));
            Assert.NotEmpty(Map.Text("TooltipText"));
            Player.Do("leave HandPanel/Card(Clone)");
            Assert.False(Map.Shown("Hand/Tooltip"));
            Player.Do("click ClickPanel");
            Player.Wait(1);
            Assert.Equal(HandUI.PanelState.Down, Ui.CurrentPanelState);
            Assert.Equal(-300f, panel.anchoredPosition.y, 1);
            // While the panel is Down, clicking a card does not use it: the hand still holds one
            // card.
            Player.Do("click HandPanel/Card(Clone)");
            Player.Wait(1);
            Assert.Single(Hand.handCards);
        }

        [Fact]
        public void UsingACardMakesItActiveAnotherSwapsItBackAndTheUsedCardCanBeReturned()
        {
            Map.Boot();
            AddCards(2);
            var cardData = Assets.Get<CardData>();
            var (first, second) = (Hand.handCards[0].Name, Hand.handCards[1].Name);
            Player.Do("click ClickPanel");
            Player.Wait(1);
            // Clicking #1 is expected to use handCards[0]; it becomes the active card and shows in
            // UsedCardPanel.
            Player.Do("click HandPanel/Card(Clone)#1");
            Player.Wait(1);
            Assert.Equal(first, cardData.activeCard.Name);
            Assert.Equal(new[] { second }, Names);
            Assert.Equal(1, Count("Hand/UsedCardPanel"));
            // Using the other card swaps them: second becomes active and first returns to the
            // hand.
            Player.Do("click HandPanel/Card(Clone)");
            Player.Wait(1);
            Assert.Equal(second, cardData.activeCard.Name);
            Assert.Equal(new[] { first }, Names);
            // Returning clears the active card and appends second after first, leaving
            // UsedCardPanel empty.
            Player.Do("click ReturnUsedCardButton");
            Player.Wait(1);
            Assert.False(cardData.hasActiveCard);
            Assert.Equal(new[] { first, second }, Names);
            Assert.Equal(0, Count("Hand/UsedCardPanel"));
        }

        [Fact]
        public void DiscardingPicksAndConfirmsAndAFullHandAsksForExactlyTheSurplus()
        {
            Map.Boot();
            AddCards(3);
            // The card picked by #1 is discarded below, so every name after the first should
            // remain.
            var keep = Names.Skip(1).ToArray();
            Player.Do("click PhaseSwitchButton");
            Player.Wait(1);
            Assert.Equal(HandUI.Phase.ListCard, Ui.CurrentPhase);
            Assert.Equal("キャンセル", Map.Text("DiscardButton/Label"));
            // Clicking the discard panel itself does not leave the ListCard phase.
            Player.Do("click DiscardPanel");
            Assert.Equal(HandUI.Phase.ListCard, Ui.CurrentPhase);
            Player.Do("click HandPanel/Card(Clone)#1");
            Player.Wait(1);
            Assert.Equal(1, Count("Hand/ListCardPanel"));
            // The first click shows the confirmation text with the count ("1枚のカードを捨てます"), and the
            // second carries out the discard.
            Player.Do("click DiscardButton");
            Assert.Equal("1枚のカードを捨てます", Map.Text("DiscardInfoText"));
            Player.Do("click DiscardButton");
            Player.Wait(2);
            Assert.Equal(keep, Names);
            Assert.Equal(HandUI.Phase.UseCard, Ui.CurrentPhase);
            // Two cards remain, so adding hand - 1 puts the hand one over the limit; the UI
            // switches to ListCard on its own and asks for exactly one discard.
            AddCards(Assets.Get<PlayerStatusData>().hand - 1);
            Assert.Equal(HandUI.Phase.ListCard, Ui.CurrentPhase);
            Assert.Equal("手札がいっぱいです。1枚捨ててください", Map.Text("DiscardLimitText"));
            Assert.False(Map.Shown("Hand/DiscardButton"));
            // While the hand is over the limit, the phase switch does not leave ListCard, and the
            // discard button stays hidden until a card is picked.
            Player.Do("click PhaseSwitchButton");
            Assert.Equal(HandUI.Phase.ListCard, Ui.CurrentPhase);
            Player.Do("click HandPanel/Card(Clone)#2");
            Player.Wait(1);
            Assert.True(Map.Shown("Hand/DiscardButton"));
            Player.Do("click DiscardButton");
            Player.Do("click DiscardButton");
            Player.Wait(2);
            Assert.Equal(Assets.Get<PlayerStatusData>().hand, Hand.handCards.Count);
            Assert.Equal(HandUI.Phase.UseCard, Ui.CurrentPhase);
        }

        [Fact]
        public void TheCardTileOffersCardsInTheWorldsRangeConfirmAddsThemCancelDropsThemAndThePlayerWaits()
        {
            Map.Boot();
            Player.Do("click MultiCardButton");
            Player.Wait(1);
            // The button offers three cards, and cancelling adds none of them.
            Assert.Equal(3, Count("Hand/MultiCardPanel"));
            Player.Do("click PhaseSwitchButton");
            Assert.Equal(HandUI.Phase.MultiCardAcquisition, Ui.CurrentPhase);
            Player.Do("click CancelMultiCardButton");
            Player.Wait(1);
            Assert.Empty(Hand.handCards);
            // On the card tile the offer holds 1 to 3 cards, and while it is open the player stays
            // in EventWait.
            Map.Walk(2, 2);
            Player.Do("click CardEventButton");
            Player.Wait(1);
            Assert.Equal(HandUI.Phase.MultiCardAcquisition, Ui.CurrentPhase);
            int offered = Count("Hand/MultiCardPanel");
            Assert.InRange(offered, 1, 3);
            Assert.Equal(PlayerState.EventWait, Map.Mover.playerState);
            Assert.True(Map.Controller.isEventActive);
            Player.Do("click ConfirmMultiCardButton");
            Player.Do("click ConfirmMultiCardButton");
            Player.Wait(1);
            // After the two confirm clicks every offered card is in the hand, the event ends and
            // the player is Idle again.
            Assert.Equal(offered, Hand.handCards.Count);
            var range = Assets.Get<WorldDifficultyRange>();
            foreach (var card in Hand.handCards)
            {
                // The arrays are indexed by (int)EffectType, so their order must follow
                // CardEffectType's declaration order.
                var lists = new[] { range.ExtendTimeLimit, range.HealPlayer, range.NullifyDamage, range.HealOnCorrectTyping, range.IncreaseAttackPower, range.IncreaseDropCount };
                var row = lists[(int)card.EffectType].First(r => r.worldDifficulty == WorldDifficulty.World_0101);
                // max is exclusive: a row with min 5 and max 10 allows values 5 to 9.
                Assert.InRange(card.Value, row.min, row.max - 1);
            }
            Assert.False(Map.Controller.isEventActive);
            Assert.Equal(PlayerState.Idle, Map.Mover.playerState);
        }
        [Fact]
        public void TheUsedCardActsInTheNextBattleAndIsUsedUpAfterTheStage()
        {
            Map.Boot();
            AddCards(1);
            // The effect and value are fixed so the battle's card text and timer can be checked
            // against 10.
            Hand.handCards[0].EffectType = CardEffectType.ExtendTimeLimit;
            Hand.handCards[0].Value = 10;
            Player.Do("click ClickPanel");
            Player.Wait(1);
            Player.Do("click HandPanel/Card(Clone)");
            Player.Wait(1);
            Player.Do("click ClickPanel");
            Player.Wait(1);
            Map.Walk(1, 1);
            // One floor and 1 hp on the W1_101 enemy mean a single typed word should end the
            // stage.
            var row = Assets.Get<ActorData>().enemy.Find(e => e.id == Enums.DifficultyLevel.W1_101);
            row.stagefloor = 1;
            row.hp = 1;
            Player.Do("click BattleEvent1Button");
            // 1.5 seconds for the switch to the Typing scene, then 3.5 more before the card and
            // timer texts are read.
            Player.Wait(1.5f);
            Assert.Equal("Typing", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Player.Wait(3.5f);
            Assert.Contains("(Value: 10)", Map.Text("Canvas/Card/CardText"));
            Assert.Equal("10", Map.Text("Canvas/Card/CardValue"));
            // The first run of digits in the timer text is taken as the seconds left, and the
            // extra 10 seconds put it above the row's limit.
            var left = int.Parse(System.Text.RegularExpressions.Regex.Match(Map.Text("Canvas/Typing/Timer/TimerText"), @"\d+").Value);
            Assert.True(left > row.timelimit, $"{left}s left of a {row.timelimit}s limit");
            // Group 1 is the character to type now and group 2 the rest of the word; for Current
            // "k" and Untyped "a" the command is "type ka".
            var romaji = System.Text.RegularExpressions.Regex.Match(Map.Text("Canvas/Typing/Romaji"), "<font=\"Current\">(.)</font><font=\"Untyped\">(.*?)</font>");
            Player.Do("type " + romaji.Groups[1].Value + romaji.Groups[2].Value);
            Player.Wait(1);
            // Once the stage ends, the used card is gone.
            Assert.Null(Assets.Get<CardData>().activeCard);
        }

        [Fact]
        public void TwoCardsUsedInQuickSuccessionAreUsedInTurn()
        {
            Map.Boot();
            AddCards(2);
            // Renaming the second card keeps the two names distinct even if both cards were dealt
            // the same name.
            Hand.handCards[1].Name = "2";
            var (first, second) = (Hand.handCards[0].Name, Hand.handCards[1].Name);
            Player.Do("click ClickPanel");
            Player.Wait(1);
            // With no wait between the clicks, the first card is used and then swapped back out,
            // so second ends active and first is in the hand.
            Player.Do("click HandPanel/Card(Clone)#1");
            Player.Do("click HandPanel/Card(Clone)#2");
            Player.Wait(1);
            Assert.Equal(second, Assets.Get<CardData>().activeCard.Name);
            Assert.Equal(new[] { first }, Names);
        }
    }
}
