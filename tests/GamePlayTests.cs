using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Position = Globals.CardPosition;

// The GamePlay scene: a match played through the player as a user plays it, then the rules the match rests on,
// tried through the scripts' own code on a dealt table whose hands the test arranges.
public class GamePlayTests : IDisposable
{
    /// <summary>
    /// Each test makes its own session. Dispose clears whatever scene the test left behind.
    /// </summary>
    private PlayerSession m_Player;

    // Leaves the scene as a scene change does: OnDestroy resets the scripts' statics for the next test.
    public void Dispose()
    {
        foreach (GameObject go in EngineLoop.AllGameObjects())
        {
            // Immediate destruction runs OnDestroy now, so the statics are reset before the next
            // test, with no further frame needed.
            UnityEngine.Object.DestroyImmediate(go);
        }
    }

    private static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "nyn-test-" + Path.GetRandomFileName());
    }

    private static string Name(PlayingCard card)
    {
        // These names are the ones Give, Play and the "drag" command use, such as "Seven of
        // Hearts". A Joker's name carries no suit.
        return card.m_rank == PlayingCard.Rank.Joker ? "Joker" : card.m_rank + " of " + card.m_suit;
    }

    private static string[] Lines(string screen)
    {
        // Screen lines longer than four characters lose their four-space indent, so "    (deck)"
        // becomes "(deck)". Shorter lines are kept whole.
        return screen.Split('\n').Select(line => line.Length > 4 ? line.Substring(4) : line).ToArray();
    }

    private string Until(Func<string, bool> shows, string what, int seconds = 120)
    {
        string screen = m_Player.Run("screen");
        // Two checks per second of waiting, so the default of 120 s allows 240 checks.
        for (int i = 0; i < seconds * 2 && !shows(screen); i++)
        {
            m_Player.Run("wait 0.5");
            screen = m_Player.Run("screen");
        }
        Assert.True(shows(screen), "no " + what + " on the screen:\n" + screen);
        return screen;
    }

    // The human's move on this screen, made through input: the Last Card pattern, a suit, a playable card dragged
    // onto the pile, or a draw from the deck.
    private string Move(string screen)
    {
        // The pattern is pressed in the dialog's own button order. A wait is returned so the
        // caller still has a command to run.
        if (LastCardDialog.mSelf.m_IsVisible)
        {
            for (int i = 0; i < LastCardDialog.LastCardButtonCount; i++)
            {
                m_Player.Run("click " + LastCardDialog.mSelf.GetButtonColorForIndex(i));
            }
            return "wait 0.5";
        }
        if (screen.Contains("Choose a Suit"))
        {
            return "click Hearts";
        }
        // The test moves only on the human's turn, in play, with no card in motion, no Joker being
        // resolved and the deck on screen.
        if (Globals.CurrentGameState != Globals.GameState.Playing || Globals.mCurrentPlayerPosition != Position.Player_Bottom
            || Deck.CountCardsAwaitingMove() > 0 || Deck.CountActiveJokers() > 0 || !screen.Contains("(deck)"))
        {
            return "wait 0.5";
        }
        string[] lines = Lines(screen);
        // The line after "(deck)" is used as the drop target of the drag.
        string top = lines[Array.IndexOf(lines, "(deck)") + 1];
        PlayingCard card = Deck.mCards.FirstOrDefault(c => c.m_CardPosition == Position.Player_Bottom && c.IsCardPlayable());
        // A playable card goes first. Otherwise the deck is clicked, except while Twos are active,
        // when the test only waits.
        return card != null ? "drag \"" + Name(card) + "\" \"" + top + "\"" : Deck.CountActiveTwos() > 0 ? "wait 0.5" : "click deck";
    }

    [Fact]
    public void BeginMatchPlaysAMatchThroughTheScene()
    {
        EngineLoop.Reset();
        // A fixed seed gives the same deal on every run.
        UnityEngine.Random.InitState(7);
        Globals.CurrentGameState = Globals.GameState.Pregame;
        Deck.mMaxOfflinePlayers = 4;
        string data = NewDataFolder();
        m_Player = new PlayerSession(data);
        ProfileScreen.LoadProfiles(true);
        foreach (string command in new[] { "wait 6", "click Start Game", "click New Profile", "type Tester", "click OK", "click Tester", "click Classic", "click Easy", "click Begin Match" })
        {
            m_Player.Run(command);
        }
        Assert.Contains("Loading", m_Player.Run("screen"));

        // Doors open, the hi-card names the dealer, five cards each and a starter on the pile.
        string screen = Until(s => s.Contains(" Deals Clockwise") || s.Contains(" Deals Counterclockwise"), "dealer");
        Assert.Contains("High Carding For Dealer", screen);
        screen = Until(s => Globals.CurrentGameState == Globals.GameState.Playing, "deal");
        Assert.All(Globals.mPlayers, p => Assert.True(Deck.CountCardsInPosition(p.m_CardPosition) >= 5));
        Assert.Equal(1, Deck.CountCardsInPosition(Position.Pile));
        Assert.Contains("Tester", Lines(screen));

        // Pause holds the game (the turn clock too); Resume carries on.
        m_Player.Run("click Pause");
        screen = m_Player.Run("screen");
        Assert.Contains("[*] Resume", screen);
        int cards = Deck.CountCardsInPosition(Position.Player_Bottom);
        // The timeout test sees a draw after 15.2 s. Twenty paused seconds would have added cards
        // had the clock kept running.
        m_Player.Run("wait 20");
        Assert.Equal(cards, Deck.CountCardsInPosition(Position.Player_Bottom));
        m_Player.Run("click Resume");
        Assert.DoesNotContain("Resume", m_Player.Run("screen"));

        // The match: rounds, their summaries ("Uploading Stats..." sends the stats to Play Games) and Continue, until
        // three rad symbols end it.
        PlayGameServices.Scores.Clear();
        bool uploading = false;
        // The screen is read in the condition, so after the loop it holds the Next Match screen.
        // The loop is capped at 4000 commands.
        for (int i = 0; i < 4000 && !(screen = m_Player.Run("screen")).Contains("[*] Next Match"); i++)
        {
            // The upload text shows only for a while, so any sighting counts.
            uploading |= screen.Contains("Uploading Stats...");
            m_Player.Run(screen.Contains("[*] Continue") ? "click Continue" : Move(screen));
        }
        m_Player.Run("wait 5");
        Assert.True(uploading);
        Assert.Equal(SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Last_Cards_Won), PlayGameServices.Scores["leaderboard_last_cards_won"]);
        Assert.Contains("MATCH SUMMARY", screen);
        string winner = Lines(screen).Single(line => line.EndsWith(" wins the match!")).Replace(" wins the match!", string.Empty);
        // The winner's screen name is mapped back to a seat to count its symbols.
        Assert.Equal(3, IconFrame.CountActiveRadSymbols(Globals.mPlayers.Single(p => IconFrame.GetScreenName(p.m_CardPosition) == winner).m_CardPosition));
        Assert.Contains("1ST / " + winner + " / ", screen);

        // Next Match starts over; Main Menu leaves for the lobby.
        m_Player.Run("click Next Match");
        Until(s => s.Contains("Empty your hand first to win!"), "new match");
        Assert.Equal(1, Globals.mRound);
        m_Player.Run("click Pause");
        m_Player.Run("click Quit");
        Assert.Equal("GameLobby", EngineLoop.LoadedScene);

        // The profile's records count the match.
        foreach (string command in new[] { "click Back", "click Start Game", "click Tester", "click Classic", "click Easy", "click View Record" })
        {
            m_Player.Run(command);
        }
        string[] records = Lines(m_Player.Run("screen"));
        // Two matches: the one played out and the one begun by Next Match before Quit.
        Assert.Contains(records, line => line.StartsWith("Matches Played") && line.EndsWith(": 2"));
        Assert.Contains(records, line => line.StartsWith("Rounds Played") && !line.EndsWith(": 0"));

        // The fastest Last Card time (seconds with a fraction) survives a restart.
        long fastest = SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Easy);
        // This check reads the value as thousandths of a second. For example, 12345 is 12.345 s,
        // and a remainder shows the fraction was kept.
        Assert.NotEqual(0, fastest % 1000);
        m_Player.Run("quit");
        EngineLoop.Reset();
        // The in-memory stats are cleared, so the value checked below comes from disk.
        SharedCode.LeaderBoardStats.ResetArray();
        m_Player = new PlayerSession(data);
        m_Player.Run("wait 6");
        m_Player.Run("click Start Game");
        Assert.Equal(fastest, SharedCode.LeaderBoardStats.GetValue(SharedCode.LeaderBoardStats.StatsType.Fastest_Last_Card_Easy));
    }

    // ---- the rules, on a table dealt through the scene and then arranged ----------------------------------

    // Loads GamePlay (seats, game type, difficulty as ProfileOptions or GameLobby set them), waits out the deal,
    // then empties every hand and the pile back into the deck with nothing pending: the human (bottom) to play.
    private void Table(ProfileScreen.GameType type, ProfileScreen.Difficulty difficulty, int seats = 4)
    {
        EngineLoop.Reset();
        UnityEngine.Random.InitState(1);
        m_Player = new PlayerSession(NewDataFolder());
        Globals.CurrentGameState = Globals.GameState.Pregame;
        ProfileScreen.mGameType = type;
        ProfileScreen.mDifficulty = difficulty;
        Deck.mMaxOfflinePlayers = seats;
        Application.LoadLevel("GamePlay");
        // This waits at most 120 half-seconds for play with no card moving and no suit dialog
        // open.
        for (int i = 0; i < 120 && !(Globals.CurrentGameState == Globals.GameState.Playing && Deck.CountCardsAwaitingMove() == 0 && !SuitChooseDialog.mSelf.m_IsVisible); i++)
        {
            m_Player.Run("wait 0.5");
        }
        // The AI and the turn clock are stopped first so nothing acts on the table while it is
        // rearranged.
        Quiet();
        foreach (PlayingCard card in Deck.mCards)
        {
            // Pending invokes on a card would otherwise run after it has been reset.
            card.CancelInvoke();
            card.Reset();
            card.SetPosition(Position.Deck, true);
        }
        Deck.mDealCardIdentities.Clear();
        Deck.mPlayingCardSuitOnly.Hide();
        Deck.SortAndReorderPositions();
        Globals.mCurrentPlayerPosition = Position.Player_Bottom;
        Globals.mCurrentPlayDirection = Globals.PlayDirection.Clockwise;
    }

    // No AI turn or turn clock pending.
    private static void Quiet()
    {
        foreach (Player player in Globals.mPlayers)
        {
            player.CancelInvoke();
        }
        Globals.mWaitingOnPlayer = null;
        IconFrame.PlayerTimer_HideAll();
    }

    // Moves the named cards ("Seven of Hearts", "Joker") from the deck to a hand or the pile.
    private static PlayingCard[] Give(Position where, params string[] names)
    {
        PlayingCard[] given = new PlayingCard[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // First throws when no such card is left in the deck. A name given twice takes two
            // copies, so the deck must hold that many.
            given[i] = Deck.mCards.First(c => c.m_CardPosition == Position.Deck && Name(c) == names[i]);
            given[i].SetPosition(where, true);
        }
        Deck.SortAndReorderPositions();
        return given;
    }

    // Plays the card from its holder's hand as the game does (HandleCardClicked / HandleCardClickedAI) and lets it land.
    private void Play(PlayingCard card)
    {
        // The move is made without Give's second argument. Settle then runs frames until no card
        // awaits a move.
        card.SetPosition(Position.Pile);
        Deck.SortAndReorderPositions();
        Settle();
    }

    private void Settle()
    {
        // At most 300 frames, then one more so the landing is handled. Quiet then stops any AI
        // turn the play set off.
        for (int i = 0; i < 300 && Deck.CountCardsAwaitingMove() > 0; i++)
        {
            m_Player.Frames(1);
        }
        m_Player.Frames(1);
        Quiet();
    }

    // Two cards for each AI seat (none of them Hearts).
    private static void Others()
    {
        foreach (Position seat in new[] { Position.Player_Left, Position.Player_Top, Position.Player_Right })
        {
            Give(seat, "Five of Clubs", "Six of Clubs");
        }
    }

    private static int Count(Position position)
    {
        return Deck.CountCardsInPosition(position);
    }

    [Fact]
    public void PlayableIsSameSuitOrRankJacksAndJokersAlwaysOnlyTwoOnAnActiveTwo()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        // The pile card is made inactive so the Seven's own effect does not count.
        Give(Position.Pile, "Seven of Hearts")[0].m_IsActive = false;
        PlayingCard[] hand = Give(Position.Player_Bottom, "Two of Hearts", "Seven of Clubs", "Jack of Spades", "Joker", "Nine of Clubs");
        // The Two matches suit and the Seven matches rank. The Jack and the Joker always play, and
        // the Nine of Clubs matches neither.
        Assert.Equal(new[] { true, true, true, true, false }, hand.Select(c => c.IsCardPlayable()));
        Assert.True(Deck.DoesPositionHavePlayableCard(Position.Player_Bottom));

        // Not the holder's turn: nothing is playable.
        PlayingCard left = Give(Position.Player_Left, "Seven of Spades")[0];
        Assert.False(left.IsCardPlayable());

        // A chosen suit rules after a Joker.
        PlayingCard joker = Give(Position.Pile, "Joker")[0];
        joker.m_IsActive = false;
        joker.m_overrideSuit = PlayingCard.Suit.Clubs_Center;
        // With Clubs chosen, the Two of Hearts no longer plays and the Nine of Clubs now does.
        Assert.Equal(new[] { false, true, true, true, true }, hand.Select(c => c.IsCardPlayable()));

        // On an active Two only a Two plays.
        Give(Position.Pile, "Two of Clubs");
        Assert.Equal(new[] { true, false, false, false, false }, hand.Select(c => c.IsCardPlayable()));

        // With three progress blocks (wild mode) any card plays on a plain pile.
        Deck.DeactivateAllPileCards();
        Give(Position.Pile, "Eight of Diamonds");
        for (int i = 0; i < 3; i++)
        {
            IconFrame.AddProgressBlock(Position.Player_Bottom);
        }
        Assert.All(hand, c => Assert.True(c.IsCardPlayable()));
    }

    [Fact]
    public void AceReversesSevenSkipsFourPlaysAgainOthersPass()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        Give(Position.Pile, "Three of Hearts");
        PlayingCard[] hand = Give(Position.Player_Bottom, "Ace of Hearts", "Seven of Hearts", "Four of Hearts", "Nine of Hearts", "King of Hearts", "Queen of Hearts");
        Others();

        Play(hand[0]);
        Assert.Equal(Globals.PlayDirection.CounterClockwise, Globals.mCurrentPlayDirection);
        Assert.Equal(Position.Player_Right, Globals.mCurrentPlayerPosition);

        // Play makes no AI turn, so the turn is handed back to the human by hand.
        Globals.mCurrentPlayerPosition = Position.Player_Bottom;
        Play(hand[1]);
        // The Ace left play counterclockwise, where Right follows Bottom. The Seven skips Right,
        // so the turn goes to Top.
        Assert.Equal(Position.Player_Top, Globals.mCurrentPlayerPosition);

        Globals.mCurrentPlayerPosition = Position.Player_Bottom;
        Play(hand[2]);
        Assert.Equal(Position.Player_Bottom, Globals.mCurrentPlayerPosition);

        Play(hand[3]);
        Assert.Equal(Position.Player_Right, Globals.mCurrentPlayerPosition);
        // The Nine clears the Four's play-again, and the turn passes on counterclockwise.
        Assert.Equal(0, Deck.CountActiveFours());
        Assert.Contains("played a Nine of Hearts", GameChatLog.mSelf.m_TextMesh_Yellow.text);
    }

    [Fact]
    public void TwoPassesOnToAHeldTwoElseTheNextDrawsTwoPerActiveTwo()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        Give(Position.Pile, "Three of Hearts");
        PlayingCard[] hand = Give(Position.Player_Bottom, "Two of Hearts", "King of Hearts", "King of Hearts");
        PlayingCard[] left = Give(Position.Player_Left, "Two of Spades", "Nine of Clubs", "Eight of Clubs");
        Give(Position.Player_Top, "Ten of Clubs", "Ten of Clubs");
        Give(Position.Player_Right, "Queen of Clubs");

        // Left holds a Two: no draw yet, the Two chain passes on.
        Play(hand[0]);
        Assert.Equal(Position.Player_Left, Globals.mCurrentPlayerPosition);
        Assert.Equal(1, Deck.CountActiveTwos());
        Assert.False(left[1].IsCardPlayable());

        // Top has none: two active Twos make Top draw four and lose the turn.
        Play(left[0]);
        // Top holds its two Tens plus four drawn cards, two for each active Two.
        Assert.Equal(2 + 4, Count(Position.Player_Top));
        Assert.Equal(0, Deck.CountActiveTwos());
        Assert.Equal(Position.Player_Right, Globals.mCurrentPlayerPosition);
        Assert.Contains("CPU 2 draws 4 cards", GameChatLog.mSelf.m_TextMesh_Yellow.text + GameChatLog.mSelf.m_TextMesh_White.text);
    }

    [Fact]
    public void JokerNukesTheNextPlayerAndItsPlayerChoosesTheSuit()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        Give(Position.Pile, "Three of Hearts");
        PlayingCard[] hand = Give(Position.Player_Bottom, "Joker", "Nine of Spades", "Nine of Hearts");
        Others();

        Play(hand[0]);
        Assert.Equal(1, IconFrame.CountActiveProgressBlocks(Position.Player_Bottom));
        m_Player.Run("wait 2");
        Quiet();
        // Left holds the two Clubs from Others plus five cards from the Joker.
        Assert.Equal(2 + 5, Count(Position.Player_Left));
        Assert.True(SuitChooseDialog.mSelf.m_IsVisible);

        // The human picks Spades on the screen; the nuked player loses the turn.
        string screen = m_Player.Run("screen");
        Assert.Contains("Choose a Suit", screen);
        m_Player.Run("click Spades");
        Quiet();
        Assert.False(SuitChooseDialog.mSelf.m_IsVisible);
        Assert.Equal(PlayingCard.Suit.Spades_Center, hand[0].m_overrideSuit);
        // Left, the nuked player, is passed over clockwise.
        Assert.Equal(Position.Player_Top, Globals.mCurrentPlayerPosition);
        Globals.mCurrentPlayerPosition = Position.Player_Bottom;
        Assert.True(hand[1].IsCardPlayable());
        // Spades are chosen, so the Nine of Hearts no longer plays.
        Assert.False(hand[2].IsCardPlayable());
        Assert.Contains("Spades (chosen)", m_Player.Run("screen"));
    }

    [Fact]
    public void LastCardRaceWinnerGetsABlockTheLoserDrawsTwo()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Easy);
        Give(Position.Pile, "Three of Hearts");
        PlayingCard[] hand = Give(Position.Player_Bottom, "Nine of Hearts", "Nine of Hearts", "Six of Hearts");
        Others();

        // Down to one card: the pattern shows; pressed right (on the screen's coloured buttons) the call is won.
        Play(hand[0]);
        Globals.mCurrentPlayerPosition = Position.Player_Bottom;
        // The hand goes from three cards to one, which raises the Last Card pattern. Newbie shows
        // none, as the next test checks.
        Play(hand[1]);
        Assert.True(LastCardDialog.mSelf.m_IsVisible);
        Assert.Equal(3, LastCardDialog.LastCardButtonCount);
        for (int i = 0; i < 3; i++)
        {
            m_Player.Run("click " + LastCardDialog.mSelf.GetButtonColorForIndex(i));
        }
        Settle();
        Assert.False(LastCardDialog.mSelf.m_IsVisible);
        Assert.Equal(1, Count(Position.Player_Bottom));
        Assert.Equal(1, IconFrame.CountActiveProgressBlocks(Position.Player_Bottom));
        Assert.Equal(Position.Player_Left, Globals.mCurrentPlayerPosition);

        // Pressed wrong, the race goes to the others and the player down to one card draws two.
        Give(Position.Player_Bottom, "Nine of Hearts");
        Globals.mCurrentPlayerPosition = Position.Player_Bottom;
        Play(hand[2]);
        LastCardButton.ButtonColor first = LastCardDialog.mSelf.GetButtonColorForIndex(0);
        // The colour pressed differs from the first button's, so the first press is always wrong.
        m_Player.Run("click " + (first == LastCardButton.ButtonColor.Red ? "Blue" : "Red"));
        for (int i = 0; i < 300 && LastCardDialog.mSelf.m_IsVisible; i++)
        {
            m_Player.Frames(1);
        }
        Settle();
        Assert.Equal(1 + 2, Count(Position.Player_Bottom));
    }

    [Fact]
    public void NewbieHasNoLastCardCallAndTheSecondLastCardStillActs()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Newbie);
        Give(Position.Pile, "Three of Hearts");
        PlayingCard[] hand = Give(Position.Player_Bottom, "Seven of Hearts", "Nine of Hearts");
        Others();

        Play(hand[0]);
        Assert.False(LastCardDialog.mSelf.m_IsVisible);
        // Play runs clockwise, so the Seven skips Left and the turn goes to Top.
        Assert.Equal(Position.Player_Top, Globals.mCurrentPlayerPosition);
    }

    [Fact]
    public void TurnTimeoutDrawsTwoWithNothingToPlayOneForAMissedPlay()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        Give(Position.Pile, "Three of Hearts");
        Give(Position.Player_Bottom, "Nine of Clubs", "Nine of Clubs");
        Give(Position.Player_Left, "Nine of Hearts", "Nine of Clubs");
        Give(Position.Player_Top, "Ten of Clubs");
        Give(Position.Player_Right, "Five of Clubs");

        IconFrame.PlayerTimer_Show(Position.Player_Bottom);
        // The pile is a Three of Hearts and Bottom holds two Clubs, so nothing plays and two are
        // drawn. Left could play its Nine of Hearts, so it draws one.
        m_Player.Run("wait 15.2");
        Quiet();
        Assert.Equal(2 + 2, Count(Position.Player_Bottom));
        Assert.Equal(Position.Player_Left, Globals.mCurrentPlayerPosition);

        IconFrameMeter.ApplyTimeoutPenalty(Position.Player_Left, false);
        Assert.Equal(2 + 1, Count(Position.Player_Left));
        Assert.Equal(Position.Player_Top, Globals.mCurrentPlayerPosition);
    }

    [Fact]
    public void EmptyHandEndsTheRoundTheOthersScoreTheirCardsThreeRadSymbolsEndTheMatch()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        Give(Position.Pile, "Three of Hearts");
        PlayingCard[] hand = Give(Position.Player_Bottom, "Five of Hearts");
        Give(Position.Player_Left, "Joker", "Ace of Spades");
        Give(Position.Player_Top, "King of Clubs", "Seven of Clubs");
        Give(Position.Player_Right, "Three of Clubs");

        Play(hand[0]);
        Assert.Equal(Globals.GameState.RoundOver, Globals.CurrentGameState);
        Assert.Equal(1, IconFrame.CountActiveRadSymbols(Position.Player_Bottom));
        Until(s => s.Contains("ROUND 1 SUMMARY"), "round summary", 20);
        // Joker 50 + Ace 20 = 70, King 10 + Seven 7 = 17, and the Three scores 3.
        Assert.Equal(new[] { 0, 50 + 20, 10 + 7, 3 }, new[] { Position.Player_Bottom, Position.Player_Left, Position.Player_Top, Position.Player_Right }.Select(IconFrame.GetPoints));

        // Continue deals round 2; a third round won ends the match.
        m_Player.Run("click Continue");
        Until(s => s.Contains("ROUND 2"), "round 2", 10);
        // Round 1 gave one symbol and one is added here. The third comes from HandleRoundOver, as
        // the count of three shows.
        IconFrame.AddRadSymbol(Position.Player_Bottom);
        Globals.HandleRoundOver(Position.Player_Bottom);
        Assert.Equal(Globals.GameState.MatchOver, Globals.CurrentGameState);
        Assert.Equal(3, IconFrame.CountActiveRadSymbols(Position.Player_Bottom));
    }

    [Fact]
    public void EliminationTwoPenaltyEliminatesAndTheLastOneStandingWins()
    {
        Table(ProfileScreen.GameType.Elimination, ProfileScreen.Difficulty.Normal, 3);
        Give(Position.Pile, "Three of Hearts");
        PlayingCard[] hand = Give(Position.Player_Bottom, "Two of Hearts", "Two of Hearts", "Nine of Hearts", "Eight of Hearts");
        Give(Position.Player_Left, "Nine of Clubs", "Nine of Clubs");
        Give(Position.Player_Top, "Ten of Clubs", "Ten of Clubs");

        // Left holds no Two, so in Elimination the Two's penalty knocks it out after it draws two.
        Play(hand[0]);
        Assert.True(Globals.GetPlayerEliminatedForPosition(Position.Player_Left));
        Assert.Equal(2 + 2, Count(Position.Player_Left));
        Assert.Equal(Position.Player_Top, Globals.mCurrentPlayerPosition);

        // The eliminated seat is skipped; when one player is left the round is theirs, cards in hand.
        Globals.mCurrentPlayerPosition = Position.Player_Bottom;
        Assert.Equal(Position.Player_Top, Globals.GetNextPlayerPosition());
        Play(hand[1]);
        Assert.True(Globals.GetPlayerEliminatedForPosition(Position.Player_Top));
        Assert.Equal(Globals.GameState.RoundOver, Globals.CurrentGameState);
        Assert.Equal(Position.Player_Bottom, Globals.mRoundWinner);
        Until(s => s.Contains("ROUND 1 SUMMARY"), "round summary", 20);
        Assert.Equal(0, IconFrame.GetPoints(Position.Player_Bottom));
        foreach (Position loser in new[] { Position.Player_Left, Position.Player_Top })
        {
            // Each loser scores the points of the cards still in its hand.
            Assert.Equal(Deck.mCards.Where(c => c.m_CardPosition == loser).Sum(c => c.GetCardPoints()), IconFrame.GetPoints(loser));
        }
    }

    [Fact]
    public void AMessageHiddenEarlyLeavesNoTimerForTheNextOnItsText()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        ScrollingText3D text;
        Assert.True(EffectManager.GetAvailableScrollingText(out text));
        text.ShowScrolling("SKIPPED", Vector3.zero, new Vector2(0f, 0.015f), 1f);
        EffectManager.HideActiveScrollingText();
        // The text hidden early comes back as the next one available.
        Assert.True(EffectManager.GetAvailableScrollingText(out text) && text.Caption == "SKIPPED");
        text.ShowBouncingStatic("WINNER", Vector3.zero, new Vector2(0f, 0.012f), 0.6f);
        // 1.5 s is past the first message's 1 s. The text still being active shows its timer no
        // longer runs.
        m_Player.Run("wait 1.5");
        Assert.True(text.IsActive);
    }

    [Fact]
    public void ShuffleCanPutAnyCardOnTop()
    {
        Table(ProfileScreen.GameType.Classic, ProfileScreen.Difficulty.Normal);
        PlayingCard last = Deck.mCards[Deck.mCards.Count - 1];
        int moved = 0;
        for (int i = 0; i < 20; i++)
        {
            Deck.mSelf.ShuffleCards(NetworkMessageManager.SyncOperations.DealCardShuffle);
            // Each top card is compared with the previous shuffle's top, not with the first one.
            moved += Deck.mCards[Deck.mCards.Count - 1] == last ? 0 : 1;
            last = Deck.mCards[Deck.mCards.Count - 1];
        }
        Assert.True(moved > 15);
    }
}
